/*
 * Acts as the scene-wide hub for card presentation data and per-frame card animation work. Awake
 * publishes the component through the static Instance, caches its sibling template, border and
 * effect-set components and indexes flight paths by name. Start waits for the asset manager to
 * finish loading before it refreshes the shared card traits. On each unpaused frame, Update
 * advances the static batch deal and reposition queues held by Card and CardContainer, then the
 * card processor. Most other members are lookups over inspector-set arrays, and they return null
 * or an empty sequence when nothing matches.
 */
#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.

using Fentera;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CardManager : MonoBehaviour, ICardProcessorOwner, ICardQuery
{
	#region Constants
	/// <summary>
	/// Bundle of font, atlas and sprite material for one rarity, set in the inspector;
	/// GetCardRarityVariation returns the first entry whose rarity matches.
	/// </summary>
	[System.Serializable]
	public class CardRaretyVariation
	{
		[SerializeField] private CardRarity m_cardRarity;
		[SerializeField] private UIFont m_font;
		[SerializeField] private UIAtlas m_cardAtlas;
		[SerializeField] private Material m_spriteMaterial;

		public UIFont Font { get { return m_font; } }
		public CardRarity CardRarity { get { return m_cardRarity; } }
		public UIAtlas CardAtlas { get { return m_cardAtlas; } }
		public Material SpriteMaterial { get { return m_spriteMaterial; } }
	}

	[System.Serializable]
	public struct CardFlipData
	{
		public Vector3 LiftHeight;
		public float UpTime;
		public GoEaseType UpEase;
		public float DownDelay;
		public float DownTime;
		public GoEaseType DownEase;

		/// <summary>
		/// Copies all six timing, height and ease fields from another flip data value.
		/// </summary>
		public CardFlipData( CardFlipData a_flipData )
		{
			LiftHeight = a_flipData.LiftHeight;
			UpTime = a_flipData.UpTime;
			UpEase = a_flipData.UpEase;
			DownDelay = a_flipData.DownDelay;
			DownTime = a_flipData.DownTime;
			DownEase = a_flipData.DownEase;
		}
	}

	[System.Serializable]
	public class CardFlightPath
	{
		public string Name;
		public FlightPath FlightPath;
	}

	[System.Serializable]
	public class ChanceShuffle
	{
		public int Count;
		public float Speed;
	}

	public enum DrawMode
	{
		Zoom,
		Choice
	}

	public delegate void OnCardDealtHandler( CardContainer a_from, CardContainer a_to, Card a_card );
	#endregion

	#region Properties
	[SerializeField] private CardFlightPath[] m_cardFlightPaths;
	[SerializeField] private CardRaretyVariation[] m_cardRaretyVariations;
	[SerializeField] private string m_drawCardEventResultFlightPath;
	[SerializeField] private AnimationCurve m_drawSpeed;
	[SerializeField] private ChanceCard[] m_chanceCardPrefabs;

	[SerializeField] private CardFlipData m_cardFlipData;
	[SerializeField] private CardMark m_dealerCardMark;

	private static CardManager m_instance;
	public static CardManager Instance { get { return m_instance; } }

	private CardManagerTemplates m_templates;
	public CardManagerTemplates Templates { get { return m_templates; } }
	private CardManagerBorders m_borders;
	public CardManagerBorders Borders { get { return m_borders; } }
	private CardManagerEffectSets m_effectSets;
	public CardManagerEffectSets EffectSets { get { return m_effectSets; } }

	private AssetBundleLoadAllAssetsOperation m_loadCardsOperation;

	/// <summary>
	/// Filled once in Awake from m_cardFlightPaths and read by GetCardFlightPath.
	/// </summary>
	private Dictionary<string, CardFlightPath> m_cardFlightPathsByName = new Dictionary<string, CardFlightPath>();
	public string DrawCardEventResultFlightPath { get { return m_drawCardEventResultFlightPath; } }
	public ChanceCard[] ChanceCardPrefabs { get { return m_chanceCardPrefabs; } }
	public CardFlipData CardRevealData { get { return m_cardFlipData; } }
	public CardMark DealerCardMark { get { return m_dealerCardMark; } }

	/// <summary>
	/// These counts are serialized but hidden in the inspector; code reads and sets them through
	/// the properties below.
	/// </summary>
	[SerializeField, HideInInspector] private int m_encounterTokenCount;
	[SerializeField, HideInInspector] private int m_equipmentTokenCount;
	[SerializeField, HideInInspector] private int m_shardCount;
	[SerializeField, HideInInspector] private List<AddonTokenCountData> m_addonTokenCount;

	/// <summary>
	/// Sums only the three integer counts and leaves out the addon lists. For example, 3 encounter,
	/// 2 equipment and 1 shard gives 6.
	/// </summary>
	public int TotalTokens { get { return m_encounterTokenCount + m_equipmentTokenCount + m_shardCount; } }

	public int EncounterTokenCount { get { return m_encounterTokenCount; } set { m_encounterTokenCount = value; } }
	public int EquipmentTokenCount { get { return m_equipmentTokenCount; } set { m_equipmentTokenCount = value; } }
	public int ShardCount { get { return m_shardCount; } set { m_shardCount = value; } }
	public List<AddonTokenCountData> AddonTokenCount { get { return m_addonTokenCount; } set { m_addonTokenCount = value; } }

	private CardProcessor m_cardProcessor = new CardProcessor();
	#endregion

	#region Data
	[Serializable]
	public class AddonTokenCountData
	{
		public AddonSetLink Addon;
		public List< string > TokenCards = new List< string >();
		public List< string > ShardCards = new List< string >();
	}
	#endregion

	#region Public Methods
	public CardFlightPath[] CardFlightPaths { get { return m_cardFlightPaths; } }
	public CardContainerEffectConfig ContainerEffectConfig { get { return m_containerEffectConfig; } }
	public CardManagerRarityAppearances RarityAppearances { get { return m_rarityAppearances; } }
	public EffectSet DefaultSpiceEffectSet { get { return m_defaultSpiceEffectSet; } }
	#endregion

	#region Private Methods
	/// <summary>
	/// Sets the static instance before any Start runs, so other objects can reach the manager
	/// early. Dictionary.Add throws on a repeated key, so every flight path entry needs a distinct
	/// Name.
	/// </summary>
	private void Awake()
	{
		m_instance	= this;
		m_templates = GetComponent< CardManagerTemplates >();
		m_borders = GetComponent< CardManagerBorders >();
		m_effectSets = GetComponent< CardManagerEffectSets >();
		for( int i = 0; i < m_cardFlightPaths.Length; ++i )
		{
			CardFlightPath kPath = m_cardFlightPaths[i];
			m_cardFlightPathsByName.Add( kPath.Name, kPath );
		}
	}

	/// <summary>
	/// Polls once per frame until AssetManager exists and has finished loading. Only then does it
	/// call UpdateBBFields on every trait yielded by CommonCardTraits.
	/// </summary>
	private IEnumerator Start()
	{
		while( AssetManager.Instance == null || AssetManager.Instance.IsLoading )
		{
			yield return null;
		}

		foreach( var trait in CommonCardTraits )
			trait.Trait.UpdateBBFields();
	}

	private void Update()
	{
		// A time scale of zero holds back batch deals, reposition processes and the card processor
		// until time runs again.
		if( Time.timeScale == 0 )
		{
			return;
		}

		// Walks backwards so that RemoveAt on a finished deal does not shift an unvisited entry
		// into the index just checked.
		for( int i = Card.BatchDeals.Count - 1; i >= 0 ; i-- )
		{
			CardBatchDeal kDeal = Card.BatchDeals[i];
			kDeal.Update();
			if( kDeal.Done )
			{
				Card.BatchDeals.RemoveAt( i );
			}
		}

		for( int i = CardContainer.BatchRepositionProcesses.Count - 1; i >= 0 ; i-- )
		{
			BatchRepositionCardsProcess process = CardContainer.BatchRepositionProcesses[ i ];
			// Update returns true once the process has finished; Complete runs before the process
			// is removed from the shared list.
			if( process.Update() )
			{
				process.Complete();
				CardContainer.BatchRepositionProcesses.RemoveAt( i );
			}
		}

		m_cardProcessor.Update();
	}

	private void OnDestroy()
	{
		m_instance = null;
	}

	/// <summary>
	/// Returns null for an unknown name rather than throwing.
	/// </summary>
	public FlightPath GetCardFlightPath( string a_name )
	{
		CardFlightPath path;
		if( m_cardFlightPathsByName.TryGetValue( a_name, out path ) )
		{
			return path.FlightPath;
		}
		return null;
	}

	/// <summary>
	/// Returns null when no variation is set for the rarity; GetChanceCardPrefab below behaves the
	/// same way for chance types.
	/// </summary>
	public CardRaretyVariation GetCardRarityVariation( CardRarity a_cardRarity )
	{
		return m_cardRaretyVariations.FirstOrDefault(
			a_cardRaretyVariation => a_cardRaretyVariation.CardRarity == a_cardRarity );
	}

	public ChanceCard GetChanceCardPrefab( ChanceType a_chanceType )
	{
		return m_chanceCardPrefabs.FirstOrDefault( c => c.ChanceType == a_chanceType );
	}

	/// <summary>
	/// Steps the art load operation by hand and yields its current value, so a caller running this
	/// as a coroutine waits until the campfire card's art has loaded. Ends at once if the link is
	/// unset, the card does not resolve or no operation is returned.
	/// </summary>
	public IEnumerator PreloadCampfireArt()
	{
		if( m_campfireCard != null )
		{
			Card card = m_campfireCard.Resolve();
			if( card != null )
			{
				AssetBundleLoadAssetOperation op = ArtCardTemplateComponent.PreloadArt( card.CardArt );
				if( op != null )
				{
					while( op.MoveNext() )
					{
						yield return op.Current;
					}
				}
			}
		}
	}

	#region Shared
	[System.Serializable]
	public struct CardTraitBinding
	{
		public CardType Type;
		public List< Card.CardTrait > CardTraits;
	}
	[SerializeField] private CardTraitBinding[] m_tokenCardTraits;
	[SerializeField] private CardTraitBinding[] m_unseenCardTraits;
	[SerializeField] private TrialBossManager m_trialBossManager;

	public CardTraitBinding[] TokenCardTraits { get { return m_tokenCardTraits; } }
	public CardTraitBinding[] UnseenCardTraits { get { return m_unseenCardTraits; } }

	/// <summary>
	/// Returns the trait list of the first binding whose type equals the card's type. When no
	/// binding matches, it returns an empty sequence, so callers can enumerate the result without a
	/// null check.
	/// </summary>
	private IEnumerable< Card.CardTrait > GetGenericCardTraits( Card a_card, CardTraitBinding[] a_bindings )
	{
		for( int i = 0; i < a_bindings.Length; ++i )
		{
			CardTraitBinding binding = a_bindings[ i ];
			if( binding.Type == a_card.CardType )
			{
				return binding.CardTraits;
			}
		}

		return Enumerable.Empty< Card.CardTrait >();
	}

	public IEnumerable< Card.CardTrait > GetTokenCardTraits( Card a_card )
	{
		return GetGenericCardTraits( a_card, m_tokenCardTraits );
	}

	public IEnumerable< Card.CardTrait > GetUnseenTraits( Card a_card )
	{
		return GetGenericCardTraits( a_card, m_unseenCardTraits );
	}

	public CardProcessor CardProcessor { get { return m_cardProcessor; } }
	/// <summary>
	/// Looks the id up in the asset manager's card collection, so AssetManager.Instance must
	/// already exist when this is called.
	/// </summary>
	public Card GetCardById( string a_cardId ) { return AssetManager.Instance.Cards.GetById( a_cardId ); }

	[SerializeField] private Card.CardTrait m_highScoreCardTrait;
	[SerializeField] private Card.CardTrait m_highScoreShortCardTrait;
	public Card.CardTrait HighScoreCardTrait { get { return m_highScoreCardTrait; } }
	public Card.CardTrait HighScoreShortCardTrait { get { return m_highScoreShortCardTrait; } }

	public TrialBossManager TrialBossManager { get { return m_trialBossManager; } }

	/// <summary>
	/// Lazily yields every token trait, then every unseen trait, then the two high-score traits, in
	/// that order.
	/// </summary>
	public IEnumerable< Card.CardTrait > CommonCardTraits
	{
		get
		{
			for( int i = 0; i < TokenCardTraits.Length; ++i )
			{
				List< Card.CardTrait > cardTraits = TokenCardTraits[ i ].CardTraits;
				for( int c = 0; c < cardTraits.Count; ++c )
				{
					yield return cardTraits[ c ];
				}
			}

			for( int i = 0; i < UnseenCardTraits.Length; ++i )
			{
				List< Card.CardTrait > cardTraits = UnseenCardTraits[ i ].CardTraits;
				for( int c = 0; c < cardTraits.Count; ++c )
				{
					yield return cardTraits[ c ];
				}
			}

			yield return HighScoreCardTrait;
			yield return HighScoreShortCardTrait;
		}
	}
	#endregion

	#region Campfire
	/// <summary>
	/// Marked with the encounter card link type; PreloadCampfireArt resolves it to find the art to
	/// load.
	/// </summary>
	[SerializeField, AssetLinkType( typeof( EncounterCard ) )] private CardLink m_campfireCard;
	#endregion
	#region AssetUI/AdventureUI
	[SerializeField] private CardContainerEffectConfig m_containerEffectConfig;
	#endregion
	#region Shop
	[SerializeField] private CardManagerRarityAppearances m_rarityAppearances;
	[SerializeField] private EffectSet m_defaultSpiceEffectSet;
	#endregion

	#endregion
}
