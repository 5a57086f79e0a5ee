/*
 * Base MonoBehaviour for cards: it pairs authored card settings (art, voice clips, traits,
 * keywords, appearance links) with runtime CardData and moves cards between CardContainers. Static
 * Create builds an instance from the prefab registered under the data's id, loads its data, and
 * then places it or adds it to a container. Deal moves a card to another container; Discard and
 * Banish first call OnDiscard and ReleaseFromPlayer and deal only from that callback. Activation
 * runs as a chain of callbacks through EventManager events and the owner's CardProcessor, and it
 * finishes only when a subclass calls EndActivate. The visible face is a pooled CardTemplate, and
 * effects, materials and the collider all need it to exist.
 */
using Fentera.Data;
using Fentera;
using Action = System.Action;
using NodeCanvas.Framework;
using ParadoxNotion.Serialization;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public abstract class Card : MonoBehaviour, IStringLibraryOwner, IStatModSource, ISerializationCallbackReceiver, IKeywordOwner, IAsset, IVoiceClipOwner, ILanguageObserver, ICardHolder, IValidatable
{
	/// <summary>
	/// Serialized pairing of a trait link with an optional resource; the trait is resolved lazily
	/// and then cached.
	/// </summary>
	[Serializable]
	public class CardTrait : IValidatable
	{
		public TraitLink TraitLink;

		public TraitResource Resource;

		/// <summary>
		/// Cache for the resolved TraitLink, filled on first read of Trait.
		/// </summary>
		private Trait m_trait;

		public Trait Trait
		{
			get
			{
				// ReferenceEquals tests for a real null reference, so an overloaded == plays no
				// part here; if Resolve returns null, the lookup runs again on the next read.
				if (object.ReferenceEquals(m_trait, null))
				{
					m_trait = TraitLink.Resolve();
				}
				return m_trait;
			}
		}

		/// <summary>
		/// Matches on shared categories, not on trait identity: a card trait with categories {A, B}
		/// matches a_trait with {B, C} because B is common. A null list gives false, but a_trait
		/// itself must not be null.
		/// </summary>
		public static bool IncludesTrait(IEnumerable<CardTrait> a_cardTraits, Trait a_trait)
		{
			if (a_cardTraits != null)
			{
				foreach (CardTrait cardTrait in a_cardTraits)
				{
					foreach (TraitCategory category in cardTrait.Trait.Categories)
					{
						foreach (TraitCategory traitCategory in a_trait.Categories)
						{
							if (traitCategory == category)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Applies each trait's blackboard fields in list order; a null entry is logged and skipped
		/// by the single-trait overload.
		/// </summary>
		public static void UpdateBBFields(IEnumerable<CardTrait> a_cardTraits, IBlackboard a_bb, GameObject a_context)
		{
			foreach (CardTrait cardTrait in a_cardTraits)
			{
				UpdateBBFields(cardTrait, a_bb, a_context);
			}
		}

		/// <summary>
		/// Writes the trait's fields to a_bb and then the resource's fields, so the resource's
		/// values land last. a_context is used only to name the object in the error log.
		/// </summary>
		public static void UpdateBBFields(CardTrait a_cardTrait, IBlackboard a_bb, GameObject a_context)
		{
			if (a_cardTrait == null || a_cardTrait.Trait == null)
			{
				Debug.LogError(DebugUtils.GetGameObjectPathAndName(a_context, a_context) + " has a null trait");
				return;
			}
			a_cardTrait.Trait.UpdateBBFields(a_bb);
			if (a_cardTrait.Resource != null)
			{
				a_cardTrait.Resource.UpdateBBFields(a_bb);
			}
		}

		/// <summary>
		/// Yields the resolved trait even when it is null; Validate reports that case.
		/// </summary>
		public IEnumerable<IValidatable> Validatables
		{
			get
			{
				yield return Trait;
			}
		}

		public void Validate(UnityEngine.Object a_context, Action<UnityEngine.Object, string> a_failCallback)
		{
			Trait trait = Trait;
			if (trait == null)
			{
				string message = "CardTrait is missing a trait";
				a_failCallback(a_context, message);
			}
		}
	}

	/// <summary>
	/// A trait of a card with its level: how many times the card carries the trait.
	/// </summary>
	public class LeveledTrait
	{
		public CardTrait Item;

		public int Level;
	}

	/// <summary>
	/// Callback types for the events that the card's views and containers subscribe to.
	/// </summary>
	public delegate void ArtFillDelgate(float a_value);

	public delegate void BoolDelegate(bool a_bool);

	public delegate void CardContainerDelegate(Card a_card, CardContainer a_container);

	public delegate void CardDelegate(Card a_card);

	public delegate void CardHoverDelegate(Card a_card, bool a_selected);

	public delegate void CardKeyCodeDelegate(Card a_card, KeyCode a_keyCode);

	public delegate void HighlightDelegate(HighlightType a_type);

	/// <summary>
	/// Kind of highlight passed to OnShowHighlight; Hover pushes Focus.
	/// </summary>
	public enum HighlightType
	{
		Focus,
		Ghost
	}

	public delegate void OnCardActivatedHandler(Card a_card);

	/// <summary>
	/// One entry in the card's container history: the container it was in and its index there, used
	/// by Back to return it.
	/// </summary>
	[Serializable]
	public class ContainerHistory
	{
		public CardContainer Container;

		public int Index;
	}

	[Serializable]
	public class BespokeVoiceClip
    {
		public string Id;
		public VoiceClip Clip;
	}

	[Serializable]
	public class RarityAppearanceLink
    {
		public CardRarity rarity;
		public CardAppearanceLink link;
	}

	public delegate void StringLibraryReaderDelegate(Card a_card, IStringLibraryReader a_reader);

	/// <summary>
	/// Arguments for Deal and Discard. Index -1 means append at the end of the target container;
	/// Duration defaults to DefaultDealDuration.
	/// </summary>
	public class DealData
	{
		public Card Card;

		public CardContainer ToContainer;

		public int Index = -1;

		public float Duration = DefaultDealDuration;

		public bool Arrange = true;

		/// <summary>
		/// When left null, Deal fills it from CardMotionConfig using the source container, the
		/// target container and the index.
		/// </summary>
		public FlightPath FlightPath;

		public Action<Card, CardContainer> Callback;

		/// <summary>
		/// If set and Skip is true, Deal forces Duration to zero.
		/// </summary>
		public ITransition Transition;

		public string ContainerArriveEffect;

		public string ContainerLeaveEffect;
	}

	/// <summary>
	/// Wraps static Activate so a card activation can run as one step of a sequence; Begin stores
	/// the sequence's continuation and runs it when activation calls back.
	/// </summary>
	public class ActivateSequenceable : ISequencable
	{
		private Card m_card;

		private ICardProcessorOwner m_owner;

		private Action m_callback;

		public ActivateSequenceable(Card a_card, ICardProcessorOwner a_owner)
        {
			m_card = a_card;
			m_owner = a_owner;
		}

		/// <summary>
		/// The activated card passed in is ignored; only the stored continuation is run.
		/// </summary>
		private void OnActivateComplete(Card a_card)
		{
			m_callback();
		}

		/// <summary>
		/// m_callback must be set before Activate runs, since activation can complete and call back
		/// at once.
		/// </summary>
		public void Begin(Action a_callback)
		{
			m_callback = a_callback;
			Activate(m_card, m_owner, OnActivateComplete);
		}

		public bool IsValid()
		{
			return true;
		}
	}

	/// <summary>
	/// Backing value for AssetGuid, compared against appearance guids in IsDefaultAppearance.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private string m_assetGuid;

	[AssetBundleLink(typeof(Texture), "cardart")]
	[SerializeField]
	private string m_cardArt;

	[AssetBundleLink(typeof(Texture), "cardart")]
	[SerializeField]
	private string m_brimstoneCardArt;
	
	[SerializeField]
	private StringLink m_pinnedTip;

	[SerializeField]
	private TokenOwner m_tokenOwner;

	[SerializeField]
	private AddonContent m_addonContent;

	[SerializeField]
	private Blackboard m_blackboard;
	
	[SerializeField]
	private string m_serializedTitle;

	[SerializeField]
	private VoiceClip m_activationVoiceClip;
	
	[SerializeField]
	private VoiceClip m_zoomVoiceClip;
	
	[SerializeField]
	private VoiceClip m_addToDeckVoiceClip;
	
	[SerializeField]
	private VoiceClip m_tokenWinVoiceClip;
	
	[SerializeField]
	private VoiceClip m_tokenLoseVoiceClip;
	
	[SerializeField]
	private VoiceClip m_tokenActivateVoiceClip;
	
	[SerializeField]
	private BespokeVoiceClip[] m_bespokeVoiceClips;

	/// <summary>
	/// Fallback appearance, used last by AppearanceLink and the reference for IsDefaultAppearance.
	/// </summary>
	[SerializeField]
	private CardAppearanceLink m_appearanceLink;
	
	/// <summary>
	/// Checked in order by AppearanceLink; the first entry whose rarity matches the current Rarity
	/// and whose link is set wins.
	/// </summary>
	[SerializeField]
	private RarityAppearanceLink[] m_rarityAppearanceLink;

	[SerializeField]
	private CardRarity m_rarity = CardRarity.Common;

	[SerializeField]
	private int m_seenPriority;

	[SerializeField]
	private int m_unseenPriority;

	/// <summary>
	/// Cap on m_containerHistory; AddToContainerHistory drops the oldest entry once the count goes
	/// past it.
	/// </summary>
	[SerializeField]
	private int m_maxContainerHistoryLength = 10;
	
	[SerializeField]
	private List<Keyword> m_keywords = new List<Keyword>();
	
	[SerializeField]
	private CompanionCardRequirement m_companionCardRequirement;
	
	[SerializeField]
	private List<CardTrait> m_cardTraits = new List<CardTrait>();
	
	[SerializeField]
	private List<EventListener> m_eventListeners = new List<EventListener>();
	
	/// <summary>
	/// Authored title; OnAfterDeserialize replaces it from m_serializedTitle when that string is
	/// not empty.
	/// </summary>
	[HideInInspector]
	[IncludeParseVariables]
	[SerializeField]
	protected VariableString m_titleVariableString = new VariableString();
	
	[SerializeField]
	private bool m_dontBetToken;
	
	[SerializeField]
	private string m_customSting = string.Empty;
	
	[SerializeField]
	private ShardTypeLink m_shardType;

	/// <summary>
	/// When set, IsSeen checks seen state under the alias's id, and GetCards yields the alias card.
	/// </summary>
	[SerializeField]
	private CardLink m_alias = new CardLink();

	[SerializeField]
	private bool m_assetVisible;

	/// <summary>
	/// Set when a card reaches the Activate step of activation; cleared only by StaticReset.
	/// </summary>
	public static Card LastActivatedCard;

	/// <summary>
	/// Registry of cards made through Create, searched by GetCardInstanceByInstanceId and
	/// AssertCards; OnDestroy removes the card again.
	/// </summary>
	private static List<Card> m_allCardInstances;

	/// <summary>
	/// Scratch list used only inside CreateInternal to ask the target container for a position; it
	/// holds one card and is cleared right after.
	/// </summary>
	private static List<Card> m_createCardList;

	/// <summary>
	/// Cards currently in BeginActivate; ActivatedCard reads its last entry.
	/// </summary>
	private static List<Card> m_cardActivateStack;
	
	protected CardTemplate m_cardTemplate;
	
	/// <summary>
	/// Newest entry last; Back and LastContainer read from the end.
	/// </summary>
	private List<ContainerHistory> m_containerHistory = new List<ContainerHistory>();
	
	/// <summary>
	/// Title override; when set, Title returns it instead of m_titleVariableString, and Save stores
	/// its key.
	/// </summary>
	private IStringLibraryReader m_overrideTitle;
	
	private MotionController m_motionController;
	
	private UISelectable m_selectable;
	
	private CardContainer m_container;
	
	/// <summary>
	/// Face-down flag; SetupTokenCard sets it, and otherwise only the property changes it.
	/// </summary>
	private bool m_flipped;
	
	/// <summary>
	/// Reward data set by SetupTokenCard.
	/// </summary>
	private Token.Data m_tokenData;

	/// <summary>
	/// Fallbacks used by the HoverEffect, SelectEffect and CancelEffect setters when given null or
	/// an empty string.
	/// </summary>
	private string m_defaultSelectEffect = "select";

	private string m_defaultClickEffect = "click";

	private string m_defaultCancelEffect = "cancel";

	private string m_hoverEffect;
	
	private string m_selectEffect;

	private string m_cancelEffect;

	private LocalStringLibrary m_stringLibrary;

	private CardAppearance m_appearance;
	
	private CardMark m_mark;
	
	/// <summary>
	/// Title text resolved against the string library; refreshed on start, on language change and
	/// whenever the override title changes.
	/// </summary>
	private string m_cachedTitle;

	/// <summary>
	/// Empty means not yet known or not owning; the TokenAppearanceOwner and ShardAppearanceOwner
	/// getters recompute when empty.
	/// </summary>
	protected string m_tokenAppearanceOwner;

	protected string m_shardAppearanceOwner;

	/// <summary>
	/// Set for the length of one activation, from BeginActivate until EndActivate clears them.
	/// </summary>
	private ICardProcessorOwner m_activationOwner;

	private CardActivationConfig m_activationConfig;

	/// <summary>
	/// Nesting count of PushNew calls not yet matched by PopNew; never below zero.
	/// </summary>
	private int m_newCounter;

	/// <summary>
	/// Batch deals created by Deal(CardBatchDeal.Data); StaticReset clears the list.
	/// </summary>
	public static List<CardBatchDeal> BatchDeals = new List<CardBatchDeal>();
	
	public const float DefaultDealDuration = 0.5f;
	
	public CardHoverDelegate OnHovered;
	
	public CardContainerDelegate OnAcquired;
	
	public CardContainerDelegate OnReleased;
	
	public CardDelegate OnMarkSet;
	
	public ArtFillDelgate OnUpdateArtFill;
	
	public HighlightDelegate OnShowHighlight;
	
	public BoolDelegate OnHideHighlight;
	
	public CardDelegate OnActivateEvent;
	
	public CardDelegate OnEndActivateEvent;
	
	public CardDelegate OnPushNew;
	
	public CardDelegate OnPopNew;
	
	public CardDelegate OnSeen;
	
	public StringLibraryReaderDelegate OnTitleSet;
	
	public CardDelegate OnDestroyed;

	public abstract Fentera.Data.CardData CardData { get; protected set; }

	/// <summary>
	/// The most recent card on the activate stack, or null when none is in BeginActivate.
	/// </summary>
	public static Card ActivatedCard
	{
		get
		{
			return m_cardActivateStack.LastOrDefault();
		}
	}

	/// <summary>
	/// Builds a new link to this card on each read.
	/// </summary>
	public CardLink This
	{
		get
		{
			return new CardLink(this);
		}
	}

	public virtual string TitlePreview
	{
		get
		{
			return m_titleVariableString.GetPreview(StringLibrary);
		}
	}
	
	public int Difficulty
	{
		get
		{
			return CardData.Difficulty;
		}
		set
		{
			CardData.Difficulty = value;
		}
	}

	public CardTemplate CardTemplate
	{
		get
		{
			return m_cardTemplate;
		}
	}
	
	public UISelectable Selectable
	{
		get
		{
			return m_selectable;
		}
	}

	public MotionController MotionController
	{
		get
		{
			return m_motionController;
		}
	}
	
	public CardContainer Container
	{
		get
		{
			return m_container;
		}
	}
	
	/// <summary>
	/// Read from the template's BoxCollider, so a template must be built when this is read.
	/// </summary>
	public Vector3 Size
	{
		get
		{
			return BoxCollider.size;
		}
	}

	public bool Flipped
	{
		get
		{
			return m_flipped;
		}
		set
		{
			m_flipped = value;
		}
	}

	public virtual CardType CardType
	{
		get
		{
			return CardType.Generic;
		}
	}
	
	public virtual IStringLibraryReader CardTypeString
	{
		get
		{
			return null;
		}
	}
	
	public virtual object[] CardTypeStringParams
	{
		get
		{
			return null;
		}
	}
	
	public virtual bool AlwaysSeen
	{
		get
		{
			return true;
		}
	}
	
	public List<ContainerHistory> History
	{
		get
		{
			return m_containerHistory;
		}
	}

	public StringLink PinnedTip
    {
        get
		{
			return m_pinnedTip;
        }
    }

	public virtual string CardArt
    {
        get
        {
			return m_cardArt;
        }
    }

	public virtual string BrimstoneCardArt
    {
        get
		{
			return m_brimstoneCardArt;
		}
    }

	public TokenOwner TokenOwner
	{
		get
		{
			return m_tokenOwner;
		}
		set
		{
			m_tokenOwner = value;
		}
	}

	/// <summary>
	/// False when no token owner is set; otherwise defers to TokenOwner.CanGiveTokens against the
	/// current profile.
	/// </summary>
	public bool CanGiveTokens
	{
		get
		{
			return !object.ReferenceEquals(m_tokenOwner, null) && TokenOwner.CanGiveTokens(m_tokenOwner, ProfileManager.Instance.Profile);
		}
	}
	
	public AddonContent AddonContentComponent
	{
		get
		{
			return m_addonContent;
		}
		set
		{
			m_addonContent = value;
		}
	}

	public List<EventListener> EventListeners
	{
		get
		{
			return m_eventListeners;
		}
	}

	public Blackboard Blackboard
	{
		get
		{
			return m_blackboard;
		}
	}

	public virtual string OnMinigameChooseEffect
	{
		get
		{
			return "minigame_chosen";
		}
	}
	
	public virtual string OnMinigameWheelEffect
	{
		get
		{
			return "minigame_chosen_wheel";
		}
	}

	public VoiceClip ActivationVoiceClip
	{
		get
		{
			return m_activationVoiceClip;
		}
	}
	
	public VoiceClip ZoomVoiceClip
	{
		get
		{
			return m_zoomVoiceClip;
		}
	}
	
	public VoiceClip AddToDeckVoiceClip
	{
		get
		{
			return m_addToDeckVoiceClip;
		}
	}

	public VoiceClip TokenWinVoiceClip
	{
		get
		{
			return m_tokenWinVoiceClip;
		}
	}
	
	public VoiceClip TokenLoseVoiceClip
	{
		get
		{
			return m_tokenLoseVoiceClip;
		}
	}
	
	public VoiceClip TokenActivateVoiceClip
	{
		get
		{
			return m_tokenActivateVoiceClip;
		}
	}
	
	public virtual bool CanActivate
	{
		get
		{
			return true;
		}
	}

	public string CachedTitle
	{
		get
		{
			return m_cachedTitle;
		}
	}
	
	public virtual IStringLibraryReader SimpleTypeDesc
	{
		get
		{
			return null;
		}
	}
	
	public virtual object[] DetailedTypeDescParams
	{
		get
		{
			return null;
		}
	}
	
	/// <summary>
	/// Yields only traits visible on this card right now, in authored order; duplicates of one
	/// trait are kept, which Traits counts as levels.
	/// </summary>
	public virtual IEnumerable<CardTrait> CardTraits
	{
		get
		{
			for (int i = 0; i < m_cardTraits.Count; i++)
			{
				if (m_cardTraits[i].Trait.IsVisible(this))
				{
					yield return m_cardTraits[i];
				}
			}
		}
	}

	public virtual IEnumerable<CardTrait> ExternalCardTraits
	{
		get
		{
			return Enumerable.Empty<CardTrait>();
		}
	}

	/// <summary>
	/// The visible traits, one entry a trait, each with its level.
	/// </summary>
	public IEnumerable<LeveledTrait> Traits
	{
		get
		{
			// Example: traits [Fire, Fire, Ice], all visible, give two entries, Fire with Level 2
			// and Ice with Level 1; Item is the first entry of each group.
			return CardTraits.GroupBy(t => t.Trait).Select(g => new LeveledTrait { Item = g.First(), Level = g.Count() });
		}
	}

	public CardMark Mark
	{
		get
		{
			return m_mark;
		}
	}
	
	public IStringLibraryReader Title
	{
		get
		{
			if (m_overrideTitle != null)
			{
				return m_overrideTitle;
			}
			return m_titleVariableString;
		}
	}

	/// <summary>
	/// CardData.OverrideRarity holds a CardRarity value, or -1 for none; any value of zero or more
	/// wins over the authored m_rarity.
	/// </summary>
	public CardRarity Rarity
	{
		get
		{
			if (CardData.OverrideRarity >= 0)
			{
				return (CardRarity)CardData.OverrideRarity;
			}
			return m_rarity;
		}
	}

	public int SeenPriority
	{
		get
		{
			return m_seenPriority;
		}
	}
	
	public int UnseenPriority
	{
		get
		{
			return m_unseenPriority;
		}
	}
	
	/// <summary>
	/// Lazy: when the cached owner is empty, GetTokenAppearance runs again to fill or re-clear it.
	/// </summary>
	public string TokenAppearanceOwner
	{
		get
		{
			if (string.IsNullOrEmpty(m_tokenAppearanceOwner))
			{
				GetTokenAppearance();
			}
			return m_tokenAppearanceOwner;
		}
	}
	
	/// <summary>
	/// Same lazy scheme for shards; while shards are disabled, the field is left empty and the
	/// getter returns it as is.
	/// </summary>
	public string ShardAppearanceOwner
	{
		get
		{
			if (string.IsNullOrEmpty(m_shardAppearanceOwner))
			{
				GetShardAppearance();
			}
			return m_shardAppearanceOwner;
		}
	}

	public CardAppearance Appearance
	{
		get
		{
			return m_appearance;
		}
		// Reapplies the default material only on a real change, and only when a template exists;
		// otherwise Show or BuildCardTemplate picks it up later.
		set
		{
			if (m_appearance != value)
			{
				m_appearance = value;
				if (m_cardTemplate != null)
				{
					m_cardTemplate.CardMaterial = GetDefaultMaterial();
				}
			}
		}
	}
	
	public bool IsDefaultAppearance
	{
		get
		{
			// False when no appearance is resolved; otherwise true only when the current
			// appearance is the fallback m_appearanceLink asset.
			return m_appearance != null && m_appearance.AssetGuid == m_appearanceLink.AssetGuid;
		}
	}

	public ICardProcessorOwner ActivationOwner
	{
		get
		{
			return m_activationOwner;
		}
	}
	
	public CardActivationConfig ActivationConfig
	{
		get
		{
			return m_activationConfig;
		}
	}

	public CompanionCardRequirement CompanionCardRequirement
	{
		get
		{
			return m_companionCardRequirement;
		}
	}
	
	public StringLibrary StringLibrary
	{
		get
		{
			// A null result is not remembered, so the component lookup repeats on each read until
			// one is found.
			if (m_stringLibrary == null)
			{
				m_stringLibrary = GetComponent<LocalStringLibrary>();
			}
			return m_stringLibrary;
		}
	}
	
	/// <summary>
	/// Newest history entry, or null when the card has no history.
	/// </summary>
	public ContainerHistory LastContainer
	{
		get
		{
			if (m_containerHistory.Count > 0)
			{
				ContainerHistory containerHistory = m_containerHistory[m_containerHistory.Count - 1];
				return containerHistory;
			}
			return null;
		}
	}
	
	public BoxCollider BoxCollider
	{
		get
		{
			// Throws when no template is built, since m_cardTemplate is then null.
			return m_cardTemplate.GetComponent<Collider>() as BoxCollider;
		}
	}

	public virtual System.Type ActivationConfigType
	{
		get
		{
			return typeof(CardActivationConfig);
		}
	}
	
	public virtual string Sting
	{
		get
		{
			return m_customSting;
		}
	}

	public bool DontBetToken
	{
		get
		{
			return m_dontBetToken;
		}
	}

	public CardRarity BaseRarity
	{
		get
		{
			return m_rarity;
		}
	}

	public int NewCounter
	{
		get
		{
			return m_newCounter;
		}
	}

	public CardLink Alias
    {
        get
		{
			return m_alias;
        }
    }

	public ShardType ShardType
	{
		get
		{
			return m_shardType.Resolve();
		}
	}

	public int OriginalScoreValue
    {
        get
		{
			return CardData.ScoreValue;
        }
    }

	public int ScoreValue
    {
        get
		{
			// -1 in ModifiedScoreValue means no modification; for example, ScoreValue 5 and
			// ModifiedScoreValue -1 give 5, and ModifiedScoreValue 8 gives 8.
			return CardData.ModifiedScoreValue != -1 ? CardData.ModifiedScoreValue : CardData.ScoreValue;
        }
    }

	/// <summary>
	/// Picks the appearance for the current Rarity in three steps: this card's per-rarity table,
	/// then CardManager's table for CardType and Rarity, then the authored fallback.
	/// </summary>
	protected virtual CardAppearanceLink AppearanceLink
	{
		get
		{
			for (int i = 0; i < m_rarityAppearanceLink.Length; i++)
			{
				if (m_rarityAppearanceLink[i].rarity == Rarity && m_rarityAppearanceLink[i].link != null)
				{
					return m_rarityAppearanceLink[i].link;
				}
			}
			CardManager cardManager = CardManager.Instance;
			if (cardManager != null)
			{
				CardAppearanceLink appearanceLink = cardManager.RarityAppearances.GetAppearanceLink(CardType, Rarity);
				if (appearanceLink != null)
				{
					return appearanceLink;
				}
			}
			return m_appearanceLink;
		}
	}

	protected Card()
	{
	}
	
	/// <summary>
	/// Static lists are shared by every card and live for the whole app domain.
	/// </summary>
	static Card()
	{
		m_allCardInstances = new List<Card>();
		m_createCardList = new List<Card>();
		m_cardActivateStack = new List<Card>();
	}

	/// <summary>
	/// Clears the last activated card and pending batch deals; the instance registry and activate
	/// stack are left as they are.
	/// </summary>
	public static void StaticReset()
	{
		LastActivatedCard = null;
		BatchDeals.Clear();
	}

	public bool CanBuy(float a_costMultiplier)
	{
		return false;
	}

	public bool CanSell()
	{
		return false;
	}
	
	public string HoverEffect
	{
		get
		{
			return m_hoverEffect;
		}
		set
		{
			// Null or empty falls back to the default select effect name.
			m_hoverEffect = ((!string.IsNullOrEmpty(value)) ? value : m_defaultSelectEffect);
		}
	}
	
	public string SelectEffect
	{
		get
		{
			return m_selectEffect;
		}
		set
		{
			m_selectEffect = ((!string.IsNullOrEmpty(value)) ? value : m_defaultClickEffect);
		}
	}
	
	public string CancelEffect
	{
		get
		{
			return m_cancelEffect;
		}
		set
		{
			m_cancelEffect = ((!string.IsNullOrEmpty(value)) ? value : m_defaultCancelEffect);
		}
	}

	/// <summary>
	/// Order of checks: the debug cheat during play, then AlwaysSeen, which is true in the base
	/// class, then the profile's seen list. An aliased card is looked up under its alias's id, so a
	/// card and its alias share one seen state.
	/// </summary>
	public static bool IsSeen(Card a_card, Fentera.Data.ProfileData a_profileData)
	{
		if (DebugMenu_Cheats.IgnoreUnseen && Application.isPlaying)
		{
			return true;
		}
		if (a_card.AlwaysSeen)
		{
			return true;
		}
		string value = a_card.CardData.Id;
		if (!a_card.Alias.IsNull)
		{
			value = a_card.Alias.Id;
		}
		return a_profileData.SeenCards.Contains(value);
	}
	
	/// <summary>
	/// The prefab is looked up by a_cardData.Id, and a_cardData is then loaded onto the new
	/// instance.
	/// </summary>
	public static Card Create(Fentera.Data.CardData a_cardData, CardContainer a_targetContainer, bool a_addToContainer = true)
	{
		Card cardById = CardManager.Instance.GetCardById(a_cardData.Id);
		return CreateInternal(cardById, a_targetContainer, a_addToContainer, a_cardData);
	}
	
	/// <summary>
	/// A unique card gets an InstanceId of its own, even when it is made from a_cardData.
	/// </summary>
	public static Card Create(Card a_cardPrefab, CardContainer a_targetContainer, bool a_addToContainer = true, Fentera.Data.CardData a_cardData = null, bool unique = false)
	{
		// The prefab is looked up again by its data id, so the registered card is instantiated
		// rather than the object passed in.
		Card cardById = CardManager.Instance.GetCardById(a_cardPrefab.CardData.Id);
		return CreateInternal(cardById, a_targetContainer, a_addToContainer, a_cardData, unique);
	}

	/// <summary>
	/// Create as a coroutine step: the card is made in a_targetContainer and handed to a_callback.
	/// </summary>
	public static System.Collections.IEnumerator Create(Card a_cardPrefab, CardContainer a_targetContainer, Action<Card> a_callback)
	{
		a_callback(Create(a_cardPrefab, a_targetContainer, true));
		yield break;
	}

	/// <summary>
	/// Instantiates the prefab, places it, loads data, initialises the blackboard and then adds it
	/// to the container or builds its template. When a_addToContainer is true, a_targetContainer
	/// must not be null.
	/// </summary>
	private static Card CreateInternal(Card a_cardPrefab, CardContainer a_targetContainer, bool a_addToContainer, Fentera.Data.CardData a_cardData = null, bool a_unique = false)
	{
		Card card = (Card)Instantiate(a_cardPrefab);
		card.name = a_cardPrefab.name;
		if (a_targetContainer != null)
		{
			// The container computes position, rotation and scale for a one-card list at index 0;
			// the card is then unparented.
			m_createCardList.Add(card);
			card.transform.parent = a_targetContainer.transform;
			card.transform.localPosition = a_targetContainer.GetCardPosition(card, m_createCardList, m_createCardList.Count - 1);
			card.transform.localRotation = a_targetContainer.GetCardRotation(card, m_createCardList, m_createCardList.Count - 1);
			card.transform.localScale = a_targetContainer.GetCardScale(card, m_createCardList);
			// Setting Transform.parent keeps the world pose, so the card stays where the container
			// slot is while detached.
			card.transform.parent = null;
			m_createCardList.Clear();
		}
		Fentera.Data.CardData cardData = a_cardData;
		// Without data, the prefab's own saved data is used with a fresh InstanceId, so two cards
		// made from one prefab differ by id.
		if (cardData == null)
		{
			cardData = a_cardPrefab.Save();
			cardData.InstanceId = Guid.NewGuid().ToString();
		}
		card.Load(cardData);
		// Runs after Load because Load stores the result of CloneCardData; the new id is set on
		// that stored data.
		if (a_unique)
		{
			card.CardData.InstanceId = Guid.NewGuid().ToString();
		}
		card.gameObject.SetActive(true);
		// Blackboard fields are filled and applied only after Load, so the loaded blackboard data
		// is in place first.
		if (card.m_blackboard != null)
		{
			BlackboardInit component = card.m_blackboard.GetComponent<BlackboardInit>();
			if (component != null)
			{
				component.UpdateBBFields();
				component.Apply();
			}
		}
		if (a_addToContainer)
		{
			// Zero duration places the card in the container at once, appended after the cards
			// already there.
			DealData a_dealData = new DealData
			{
				Card = card,
				Index = a_targetContainer.Cards.Count,
				Duration = 0f
			};
			a_targetContainer.AddCard(a_dealData);
		}
		else
		{
			// When not added to a container, the card face is built here so the card is still
			// visible.
			card.BuildCardTemplate();
		}
		// Registered last, once the card is fully set up.
		m_allCardInstances.Add(card);
		return card;
	}
	
	/// <summary>
	/// Overloads default the index to the target's current card count, which appends, and the
	/// duration to DefaultDealDuration.
	/// </summary>
	public static void Deal(Card a_card, CardContainer a_toContainer, Action<Card, CardContainer> a_callback = null)
	{
		Deal(a_card, a_toContainer, DefaultDealDuration, a_toContainer.Cards.Count, a_callback);
	}
	
	public static void Deal(Card a_card, CardContainer a_toContainer, float a_duration, Action<Card, CardContainer> a_callback = null)
	{
		Deal(a_card, a_toContainer, a_duration, a_toContainer.Cards.Count, a_callback);
	}
	
	public static void Deal(Card a_card, CardContainer a_toContainer, int a_index, Action<Card, CardContainer> a_callback = null)
	{
		Deal(a_card, a_toContainer, DefaultDealDuration, a_index, a_callback);
	}

	public static void Deal(Card a_card, CardContainer a_toContainer, float a_duration, int a_index, Action<Card, CardContainer> a_callback = null)
	{
		DealData dealData = new DealData
		{
			Card = a_card,
			ToContainer = a_toContainer,
			Index = a_index,
			Duration = a_duration,
			Callback = a_callback
		};
		Deal(dealData);
	}
	
	/// <summary>
	/// Deals the top card of a_fromContainer.
	/// </summary>
	public static void Deal(CardContainer a_fromContainer, CardContainer a_toContainer, Action<Card, CardContainer> a_callback = null)
	{
		Card topCard = a_fromContainer.TopCard;
		Deal(topCard, a_toContainer, a_callback);
	}
	
	/// <summary>
	/// Does nothing but run the callback when the card is already in ToContainer. Otherwise it
	/// cancels any motion, removes the card from its old container over the same duration, resolves
	/// index and flight path, and adds it to the target.
	/// </summary>
	public static void Deal(DealData a_dealData)
	{
		if (a_dealData.Card.Container != a_dealData.ToContainer)
		{
			a_dealData.Card.MotionController.Cancel();
			if (a_dealData.Transition != null && a_dealData.Transition.Skip)
			{
				a_dealData.Duration = 0f;
			}
			CardContainer container = a_dealData.Card.Container;
			if (container != null)
			{
				container.RemoveCard(a_dealData.Card, a_dealData.Duration);
			}
			if (a_dealData.Index < 0)
			{
				// Index -1, the DealData default, becomes the target's current count, so the card
				// is appended.
				a_dealData.Index = a_dealData.ToContainer.Cards.Count;
			}
			if (a_dealData.FlightPath == null)
			{
				// container is the source container and may be null for a card that was in none.
				a_dealData.FlightPath = CardMotionConfig.GetFlightPath(container, a_dealData.ToContainer, a_dealData.Index);
			}
			a_dealData.ToContainer.ValidateEquippedCard(a_dealData.Card);
			a_dealData.ToContainer.AddCard(a_dealData);
		}
		else if (a_dealData.Callback != null)
		{
			a_dealData.Callback(a_dealData.Card, a_dealData.ToContainer);
		}
	}

	/// <summary>
	/// Creates the batch deal and registers it in BatchDeals; the caller keeps the returned object
	/// to watch it.
	/// </summary>
	public static CardBatchDeal Deal(CardBatchDeal.Data a_batchDealData)
	{
		CardBatchDeal cardBatchDeal = new CardBatchDeal(a_batchDealData);
		BatchDeals.Add(cardBatchDeal);
		return cardBatchDeal;
	}

	/// <summary>
	/// A coroutine that deals every card of a_fromContainer to a_toContainer, a_duration long and
	/// a_interval apart, triggering a_effect on each card as it is dealt. With a_wait it ends when
	/// the last card has arrived, else at once.
	/// </summary>
	public static System.Collections.IEnumerator DealAllWithTransition(CardContainer a_fromContainer, CardContainer a_toContainer, bool a_wait, string a_effect, float a_duration, float a_interval)
	{
		CardBatchDeal batchDeal = Deal(new CardBatchDeal.Data
		{
			Cards = new List<Card>(a_fromContainer.Cards),
			ToContainer = a_toContainer,
			OnDealAction = c => c.TriggerEffect(a_effect),
			Duration = a_duration,
			Interval = a_interval
		});
		// Without a_wait the coroutine ends on its first step; otherwise it yields once a frame
		// until the batch reports Done.
		while (a_wait && !batchDeal.Done)
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// Overloads pass a null container, which Discard(DealData) replaces with the card's discard
	/// deck.
	/// </summary>
	public static CardContainer Discard(Card a_card, float a_duration, Action<Card, CardContainer> a_callback = null)
	{
		return Discard(a_card, null, a_duration, a_callback);
	}
	
	public static CardContainer Discard(Card a_card, Action<Card, CardContainer> a_callback = null)
	{
		return Discard(a_card, null, a_callback);
	}
	
	public static CardContainer Discard(Card a_card, CardContainer a_discardContainer, Action<Card, CardContainer> a_callback = null)
	{
		return Discard(a_card, a_discardContainer, DefaultDealDuration, a_callback);
	}

	public static CardContainer Discard(Card a_card, CardContainer a_discardContainer, float a_duration, Action<Card, CardContainer> a_callback = null)
	{
		DealData dealData = new DealData
		{
			Card = a_card,
			ToContainer = a_discardContainer,
			Duration = a_duration,
			Callback = a_callback
		};
		return Discard(dealData);
	}
	
	/// <summary>
	/// OnDiscard resets per-discard state first; the deal runs only from ReleaseFromPlayer's
	/// callback. The base ReleaseFromPlayer calls back at once, but a subclass can delay it, so the
	/// returned container may be reached later.
	/// </summary>
	public static CardContainer Discard(DealData a_dealData)
	{
		if (a_dealData.ToContainer == null)
		{
			a_dealData.ToContainer = DeckManager.Instance.GetDiscardDeck(a_dealData.Card);
		}
		a_dealData.Card.OnDiscard();
		a_dealData.Card.ReleaseFromPlayer(a_dealData.ToContainer, delegate
		{
			Deal(a_dealData);
		});
		return a_dealData.ToContainer;
	}
	
	/// <summary>
	/// Batch form of Discard: OnDiscard runs on each non-null card up front, each card's target
	/// defaults to its own discard deck, and each card is released before it is dealt.
	/// </summary>
	public static CardBatchDeal Discard(CardBatchDeal.Data a_batchDealData)
	{
		for (int i = 0; i < a_batchDealData.Cards.Count; i++)
		{
			Card card = a_batchDealData.Cards[i];
			if (card != null)
			{
				card.OnDiscard();
			}
		}
		if (a_batchDealData.GetContainer == null)
		{
			a_batchDealData.GetContainer = delegate(Card c)
			{
				return DeckManager.Instance.GetDiscardDeck(c);
			};
		}
		// Replaces any PreDealAction the caller set.
		a_batchDealData.PreDealAction = delegate(Card c, CardContainer cc, Action<Card> cb)
		{
			c.ReleaseFromPlayer(cc, cb);
		};
		return Deal(a_batchDealData);
	}
	
	/// <summary>
	/// Same steps as Discard, but the target is always the banish deck, whatever ToContainer held.
	/// </summary>
	public static void Banish(DealData a_dealData)
	{
		a_dealData.ToContainer = DeckManager.Instance.BanishDeck;
		a_dealData.Card.OnDiscard();
		a_dealData.Card.ReleaseFromPlayer(a_dealData.ToContainer, delegate
		{
			Deal(a_dealData);
		});
	}
	
	public static CardBatchDeal Banish(CardBatchDeal.Data a_batchDealData)
	{
		for (int i = 0; i < a_batchDealData.Cards.Count; i++)
		{
			Card card = a_batchDealData.Cards[i];
			if (card != null)
			{
				card.OnDiscard();
			}
		}
		a_batchDealData.ToContainer = DeckManager.Instance.BanishDeck;
		a_batchDealData.PreDealAction = delegate(Card c, CardContainer cc, Action<Card> cb)
		{
			c.ReleaseFromPlayer(cc, cb);
		};
		return Deal(a_batchDealData);
	}
	
	/// <summary>
	/// Setting a card to its own base rarity stores -1 instead, so no override is recorded; for
	/// example, a Common card set to Common gets -1, while setting it to Platinum stores Platinum's
	/// value.
	/// </summary>
	public static void OverrideRarity(Card a_card, CardRarity a_rarity, bool a_resetOnDiscard)
	{
		int rarityOverride = (int)a_rarity;
		if ((int)a_card.BaseRarity == rarityOverride)
		{
			rarityOverride = -1;
		}
		OverrideRarity(a_card.CardData, rarityOverride, a_resetOnDiscard);
		a_card.CardData.OverrideRarity = rarityOverride;
		a_card.CardData.ResetOverrideOnDiscard = a_resetOnDiscard;
	}
	
	public static void OverrideRarity(Fentera.Data.CardData a_cardData, int a_rarity, bool a_resetOnDiscard)
	{
		a_cardData.OverrideRarity = a_rarity;
		a_cardData.ResetOverrideOnDiscard = a_resetOnDiscard;
	}

	/// <summary>
	/// Linear scan over cards made through Create; returns the first match or null.
	/// </summary>
	public static Card GetCardInstanceByInstanceId(string a_cardInstanceId)
	{
		for (int i = 0; i < m_allCardInstances.Count; i++)
		{
			Card card = m_allCardInstances[i];
			if (card.CardData.InstanceId == a_cardInstanceId)
			{
				return card;
			}
		}
		return null;
	}
	
	public static bool HasKeyword(Card a_card, Keyword a_keyword)
	{
		if (a_card != null)
		{
			foreach (Keyword keyword in a_card.Keywords)
			{
				if (keyword == a_keyword)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Yields at most one keyword, for the card types listed; other types yield none.
	/// </summary>
	public static IEnumerable<Keyword> GetKeywordsFromCardType(CardType a_cardType)
	{
		switch (a_cardType)
		{
		case CardType.Equipment:
			yield return Keyword.Equipment;
			break;
		case CardType.Gain:
			yield return Keyword.Gain;
			break;
		case CardType.Blessing:
			yield return Keyword.Blessing;
			break;
		case CardType.Curse:
			yield return Keyword.Curse;
			break;
		case CardType.Pain:
			yield return Keyword.Pain;
			break;
		case CardType.Monster:
			yield return Keyword.Monster;
			break;
		}
	}

	/// <summary>
	/// Logs each encounter card found outside the expected map, encounter, campfire, stockpile,
	/// banish, reward and map containers.
	/// </summary>
	public static void AssertCards()
	{
		for (int i = 0; i < m_allCardInstances.Count; i++)
		{
			Card card = m_allCardInstances[i];
			if (card is EncounterCard self)
			{
                CardContainer container = self.Container;
				if (container is MapLayoutSlot)
                {
					continue;
				}
				if (container == DeckManager.Instance.EncounterDeck)
				{
					continue;
				}
				if (container == DeckManager.Instance.EncounterDiscardDeck)
				{
					continue;
				}
				if (container == DeckManager.Instance.CampfireDeck)
				{
					continue;
				}
				if (container == DeckManager.Instance.EncounterStockpile)
                {
                    continue;
                }
                if (container == DeckManager.Instance.EncounterStockpileDiscard)
                {
                    continue;
                }
                if (container == DeckManager.Instance.BanishDeck)
				{
					continue;
				}
				if (container == DeckManager.Instance.RewardDeck)
				{
					continue;
				}
				if (container == DeckManager.Instance.MapDeck)
				{
					continue;
				}
				Debug.LogError(string.Concat("encounter card not in expected location : ", self.name, " - ", container.name), self);
			}
		}
	}
	
	/// <summary>
	/// CanTriggerEvents is added as an external condition, so a subclass can stop its listeners
	/// from firing while they stay subscribed.
	/// </summary>
	public static void SubscribeEventListeners(Card a_card, IEnumerable<EventListener> a_eventListeners)
	{
		foreach (EventListener eventListener in a_eventListeners)
		{
			eventListener.Init();
			EventManager.Instance.Subscribe(eventListener);
			eventListener.ExternalConditions.Add(a_card.CanTriggerEvents);
		}
	}
	
	public static void UnsubscribeEventListeners(Card a_card, IEnumerable<EventListener> a_eventListeners)
	{
		foreach (EventListener eventListener in a_eventListeners)
		{
			EventManager.Unsubscribe(eventListener);
			// A fresh delegate is built here, but delegates with the same target and method
			// compare equal, so Remove finds the one added on subscribe.
			eventListener.ExternalConditions.Remove(a_card.CanTriggerEvents);
		}
	}
	
	public static void Activate(Card a_card, ICardProcessorOwner a_owner, Action<Card> a_callback)
	{
		Activate(a_card, null, a_owner, a_callback);
	}
	
	/// <summary>
	/// When the card can't activate, the callback runs at once with the card. Otherwise
	/// CardEventOnModifyActivateCard runs first; its listeners act on the agent, and whatever card
	/// the agent holds afterwards, null included, is the one activated.
	/// </summary>
	public static void Activate(Card a_card, CardActivationConfig a_config, ICardProcessorOwner a_owner, Action<Card> a_callback)
	{
		if (!a_card.CanActivate)
		{
			if (a_callback != null)
			{
				a_callback(a_card);
			}
			return;
		}
		CardAgent agent = EventManager.GetAgent<CardAgent>();
		agent.Set(a_card);
		EventManager.Trigger<CardEventOnModifyActivateCard>(Agent.Make(agent), delegate
		{
			DoActivate(agent.Get(), a_config, a_owner, a_callback);
		});
	}

	/// <summary>
	/// A null card, left by a modifying listener, skips activation and calls back with null.
	/// Otherwise the card is queued on the owner's CardProcessor, which starts BeginActivate and
	/// hands it the callback to run when done.
	/// </summary>
	private static void DoActivate(Card a_card, CardActivationConfig a_config, ICardProcessorOwner a_owner, Action<Card> a_callback)
	{
		if (a_card == null)
		{
			if (a_callback != null)
			{
				a_callback(a_card);
			}
		}
		else
		{
			Debug.Log("Activating Card " + a_card);
			a_owner.CardProcessor.AddProcess(a_card, delegate(Card c, Action<Card> cb)
			{
				c.BeginActivate(a_config, a_owner, cb);
			}, a_callback);
		}
	}

	/// <summary>
	/// Returns "*NONE*" for anything that is not a Card; the title is read from the card's own
	/// string library, not from a_lib.
	/// </summary>
	public static string LocaliseCard(object a_obj, StringLibrary a_lib)
	{
		Card card = a_obj as Card;
		if (card == null)
		{
			return "*NONE*";
		}
		return card.Title.GetValue(card.StringLibrary);
	}
	
	/// <summary>
	/// Joins the titles with newlines, in list order; a non-list argument gives "*NONE*".
	/// </summary>
	public static string LocaliseCardList(object a_obj, StringLibrary a_lib)
	{
		if (!(a_obj is List<Card>))
		{
			return "*NONE*";
		}
		string titles = string.Empty;
		List<Card> cards = (List<Card>)a_obj;
		for (int i = 0; i < cards.Count; i++)
		{
			if (i > 0)
			{
				titles += "\n";
			}
			Card card = cards[i];
			string title = LocaliseCard(card, card.StringLibrary);
			titles += title;
		}
		return titles;
	}

	public static bool CardHasTraitCategory(Card a_card, Trait a_trait)
	{
		return a_card != null && CardTrait.IncludesTrait(a_card.CardTraits, a_trait);
	}

	/// <summary>
	/// Blackboard fields are set before anything else. The appearance is resolved before any
	/// template exists, a UISelectable is added when missing, and its events are wired to the
	/// effect handlers.
	/// </summary>
	protected virtual void Awake()
	{
		UpdateBBFields();
		m_motionController = GetComponent<MotionController>();
		Appearance = AppearanceLink.Resolve();
		m_selectable = GetComponent<UISelectable>();
		if (m_selectable == null)
		{
			m_selectable = gameObject.AddComponent<UISelectable>();
		}
		m_selectable.OnSelectEvent += OnSelected;
		m_selectable.OnCancelEvent += OnCancelled;
		m_selectable.OnHoverEvent += Hover;
		HoverEffect = m_defaultSelectEffect;
		SelectEffect = m_defaultClickEffect;
		CancelEffect = m_defaultCancelEffect;
		LanguageManager.Add(this);
	}

	protected virtual void Start()
	{
		// Caches the title once the card is set up, since no language change has fired yet.
		OnLanguageChanged(null);
	}
	
	protected virtual void OnDestroy()
	{
		// Unregisters from the instance registry and returns the template to its pool before
		// notifying OnDestroyed.
		m_allCardInstances.RemoveRef(this);
		FreeCardTemplate();
		m_selectable.OnHoverEvent -= Hover;
		LanguageManager.Remove(this);
		if (OnDestroyed != null)
		{
			OnDestroyed(this);
		}
	}
	
	/// <summary>
	/// Only cards that already have a template are shown again, and only when the container layout
	/// reports the card as visible at its current index.
	/// </summary>
	protected virtual void OnEnable()
	{
		if (m_cardTemplate != null)
		{
			bool visible = true;
			CardContainer container = Container;
			if (container != null && !container.Layout.GetVisibility(container, this, container.Cards, container.Cards.IndexOfRef(this)))
			{
				visible = false;
			}
			if (visible)
			{
				Show();
			}
		}
	}
	
	protected virtual void OnDisable()
	{
	}
	
	public virtual bool IsSubtypeEqual(Card a_card)
	{
		return false;
	}

	/// <summary>
	/// Nothing happens for an empty sting; Platinum and Brimstone cards also play an extra rarity
	/// sting after it.
	/// </summary>
	public virtual void TriggerSting(string a_sting)
	{
		if (!string.IsNullOrEmpty(a_sting))
		{
			TriggerEffect(a_sting);
			if (Rarity == CardRarity.Platinum)
			{
				TriggerEffect("sting_platinum");
			}
			else if (Rarity == CardRarity.Brimstone)
            {
				TriggerEffect("sting_brimstone");
			}
		}
	}

	protected virtual string GetCacheTitle()
	{
		return Title.GetValue(StringLibrary);
	}

	/// <summary>
	/// Base behaviour calls back at once; subclasses can do work first and call back later, which
	/// Discard and Banish wait for.
	/// </summary>
	public virtual void ReleaseFromPlayer(CardContainer a_targetContainer, Action<Card> a_callback)
	{
		if (a_callback != null)
		{
			a_callback(this);
		}
	}

	/// <summary>
	/// Any current template is freed first, so at most one exists. The new one comes from the pool
	/// as a child of this card, zeroed locally, given the default material, and set to forward
	/// selection to the card's own UISelectable.
	/// </summary>
	public void BuildCardTemplate()
	{
		FreeCardTemplate();
		CardTemplate template = CardManager.Instance.Templates.GetTemplate(this);
		m_cardTemplate = Model.CreateFromPool(template.AnimatedProp.Model, transform).GetComponent<CardTemplate>();
		m_cardTemplate.Set(this);
		m_cardTemplate.transform.localPosition = Vector3.zero;
		m_cardTemplate.transform.localRotation = Quaternion.identity;
		m_cardTemplate.CardMaterial = GetDefaultMaterial();
		UISelectable component = m_cardTemplate.GetComponent<UISelectable>();
		if (component != null)
		{
			component.sendToSelectable = Selectable;
		}
		// The card takes the template's layer.
		gameObject.layer = m_cardTemplate.gameObject.layer;
	}

	public virtual void LoadoutActivate()
	{
		throw new NotSupportedException("Unsupported card found in loadout " + CardData.Id);
	}

	/// <summary>
	/// Does nothing for an empty name or when no template is built, such as while hidden.
	/// </summary>
	public void TriggerEffect(string effect)
	{
		if (!string.IsNullOrEmpty(effect) && m_cardTemplate != null)
		{
			m_cardTemplate.AnimatedProp.TriggerEffect(effect);
		}
	}
	
	/// <summary>
	/// The only place in this class that sets m_container; OnReleasedBy clears it.
	/// </summary>
	public void OnAcquiredBy(CardContainer a_container)
	{
		m_container = a_container;
		if (OnAcquired != null)
		{
			OnAcquired(this, a_container);
		}
	}
	
	public void OnReleasedBy(CardContainer a_container)
	{
		m_container = null;
		if (OnReleased != null)
		{
			OnReleased(this, a_container);
		}
	}

	/// <summary>
	/// The card sits on the activate stack only while Player.SeeCard runs, so ActivatedCard names
	/// it during that call. Then the two activation events run in order before Activate.
	/// </summary>
	private void BeginActivate(CardActivationConfig a_config, ICardProcessorOwner a_owner, Action<Card> a_callback)
	{
		m_activationOwner = a_owner;
		m_activationConfig = a_config;
		m_cardActivateStack.Add(this);
		Player.Instance.SeeCard(this);
		m_cardActivateStack.Remove(this);
		BeginActivate1(a_callback);
	}

	private void BeginActivate1(Action<Card> a_callback)
	{
		EventManager.Trigger<CardEventOnActivateCard>(Agent.Make(this), delegate
		{
			BeginActivate2(a_callback);
		});
	}

	private void BeginActivate2(Action<Card> a_callback)
	{
		EventManager.Trigger<SimpleEventOnActivateCard>(Agent.Make(this), delegate
		{
			Activate(a_callback);
		});
	}
	
	/// <summary>
	/// Order: LastActivatedCard, voice trigger, OnActivate, OnActivateEvent, PushNew, then one
	/// reveal effect. Brimstone wins over Platinum, and the "new" reveal plays only for a card not
	/// yet seen.
	/// </summary>
	private void Activate(Action<Card> a_callback)
	{
		LastActivatedCard = this;
		Voice.Instance.PostTrigger(Voice.Trigger.ActivateCard);
		OnActivate(a_callback);
		if (OnActivateEvent != null)
		{
			OnActivateEvent(this);
		}
		PushNew();
		if (Rarity == CardRarity.Brimstone)
		{
			TriggerEffect("reveal_brimstone_start");
		}
		else if (Rarity == CardRarity.Platinum)
		{
			TriggerEffect("reveal_rare_start");
		}
		else if (!IsSeen(this, ProfileManager.Instance.Profile))
		{
			TriggerEffect("reveal_new_start");
		}
	}
	
	/// <summary>
	/// The base does nothing, so nothing ends the activation here; a subclass must call EndActivate
	/// with a_callback for the chain to finish.
	/// </summary>
	protected virtual void OnActivate(Action<Card> a_callback)
	{
	}
	
	/// <summary>
	/// Undoes Activate's state (PopNew, reveal_stop, owner and config cleared), then runs the two
	/// completion events in order before the callback.
	/// </summary>
	protected void EndActivate(Action<Card> a_callback)
	{
		if (OnEndActivateEvent != null)
		{
			OnEndActivateEvent(this);
		}
		PopNew();
		TriggerEffect("reveal_stop");
		m_activationOwner = null;
		m_activationConfig = null;
		EndActivate1(a_callback);
	}
	
	private void EndActivate1(Action<Card> a_callback)
	{
		EventManager.Trigger<CardEventOnActivateCardComplete>(Agent.Make(this), delegate
		{
			EndActivate2(a_callback);
		});
	}
	
	private void EndActivate2(Action<Card> a_callback)
	{
		EventManager.Trigger<SimpleEventOnActivateCardComplete>(Agent.Make(this), delegate
		{
			EndActivateComplete(a_callback);
		});
	}
	
	private void EndActivateComplete(Action<Card> a_callback)
	{
		if (a_callback != null)
		{
			a_callback(this);
		}
	}

	/// <summary>
	/// Reuses an existing template by reactivating it; otherwise builds one and lets the container
	/// reapply darkening, which a fresh template lacks.
	/// </summary>
	public void Show()
	{
		if (m_cardTemplate != null)
		{
			m_cardTemplate.gameObject.SetActive(true);
		}
		else
		{
			BuildCardTemplate();
			if (m_container != null)
			{
				m_container.UpdateCardDarken(this);
			}
		}
	}

	public void Hide()
	{
		FreeCardTemplate();
	}
	
	public void Hover(UISelectable a_selectable, bool a_hover)
	{
		// Focus highlight is pushed only on hover, and only when the container doesn't hide
		// selection; un-hover, or hover in such a container, pops instead.
		if (a_hover && (Container == null || !Container.HideSelection))
		{
			PushHighlight(HighlightType.Focus);
		}
		else
		{
			PopHighlight();
		}
		if (OnHovered != null)
		{
			OnHovered(this, a_hover);
		}
		if (a_hover)
		{
			TriggerEffect(HoverEffect);
		}
	}
	
	private void OnSelected(UISelectable a_selectable)
	{
		TriggerEffect(SelectEffect);
	}
	
	private void OnCancelled(UISelectable a_selectable)
	{
		TriggerEffect(CancelEffect);
	}
	
	/// <summary>
	/// Example with the default cap of 10: adding an 11th entry removes the oldest, leaving 10.
	/// </summary>
	public void AddToContainerHistory(CardContainer a_container, int a_index)
	{
		m_containerHistory.Add(new ContainerHistory
		{
			Container = a_container,
			Index = a_index
		});
		if (m_containerHistory.Count > m_maxContainerHistoryLength)
		{
			m_containerHistory.RemoveAt(0);
		}
	}
	
	public bool WasLastContainer(CardContainer a_container)
	{
		return LastContainer != null && LastContainer.Container == a_container;
	}
	
	public void Back()
	{
		Back(null, false, null);
	}
	
	public void Back(CardContainer a_container)
	{
		Back(a_container, false, null);
	}
	
	public void Back(bool a_insert)
	{
		Back(null, a_insert, null);
	}
	
	public void Back(Action<Card, CardContainer> a_callback)
	{
		Back(null, false, a_callback);
	}
	
	/// <summary>
	/// Returns the card to a container from its history: the newest entry, or the newest entry for
	/// a_container. With a_insert it goes back to its old index, else to the end. Afterwards the
	/// newest remaining history entry is also removed, and an exception is logged when none is
	/// left.
	/// </summary>
	public void Back(CardContainer a_container, bool a_insert, Action<Card, CardContainer> a_callback = null)
	{
		ContainerHistory containerHistory = ApplyBack(a_container);
		if (containerHistory != null)
		{
			CardContainer container = containerHistory.Container;
			if (Container == container)
			{
				Debug.LogException(new Exception($"Card.Back - {this} Target container is current container ({Container})"));
			}
			if (a_insert)
			{
				Deal(this, container, containerHistory.Index, a_callback);
			}
			else
			{
				Deal(this, container, a_callback);
			}
			if (m_containerHistory.Count > 0)
			{
				m_containerHistory.RemoveAt(m_containerHistory.Count - 1);
			}
			else
			{
				Debug.LogException(new Exception($"Card.Back - {this} has no history ({Container})"));
			}
		}
	}
	
	/// <summary>
	/// With a null container, takes and removes the newest entry. Otherwise takes the newest entry
	/// whose container is a_container; LINQ Last throws when there is none, so that container must
	/// be in the history.
	/// </summary>
	public ContainerHistory ApplyBack(CardContainer a_container)
	{
		if (m_containerHistory.Count > 0)
		{
			ContainerHistory containerHistory = m_containerHistory[m_containerHistory.Count - 1];
			if (a_container == null)
			{
				m_containerHistory.RemoveAt(m_containerHistory.Count - 1);
			}
			else
			{
				containerHistory = m_containerHistory.Last((ContainerHistory h) => h.Container == a_container);
				m_containerHistory.Remove(containerHistory);
			}
			return containerHistory;
		}
		return null;
	}
	
	/// <summary>
	/// Uses the appearance's darken material for this rarity, seeded by the instance id's hash;
	/// falls back to the default material when not darkening or when none exists.
	/// </summary>
	public void Darken(bool a_tf)
	{
		if (m_cardTemplate != null)
		{
			Material material = null;
			if (Appearance != null && a_tf)
			{
				int instanceId = CardData.InstanceId.GetHashCode();
				material = Appearance.GetDarkenMaterial(Rarity, instanceId);
			}
			if (material == null)
			{
				material = GetDefaultMaterial();
			}
			m_cardTemplate.CardMaterial = material;
		}
	}
	
	/// <summary>
	/// Hands the template back through Free and drops the reference, so Show builds a new one next
	/// time.
	/// </summary>
	public void FreeCardTemplate()
	{
		if (m_cardTemplate != null)
		{
			m_cardTemplate.Free(this);
			m_cardTemplate = null;
		}
	}
	
	/// <summary>
	/// The reward this card stands for in a reward display (SetupTokenCard).
	/// </summary>
	public Token.Data TokenData
	{
		get
		{
			return m_tokenData;
		}
	}

	/// <summary>
	/// Readies this card to stand for the reward of a_data in a reward display: it lies face down
	/// until the player reveals it, and the display then shows the reward's text.
	/// </summary>
	public void SetupTokenCard(Token.Data a_data)
	{
		m_tokenData = a_data;
		Flipped = true;
	}

	/// <summary>
	/// a_mark must not be null; the mark is stored by id and then looked up again through
	/// AssetManager.
	/// </summary>
	public void SetMark(CardMark a_mark)
	{
		CardData.MarkId = a_mark.AssetId;
		m_mark = AssetManager.Instance.CardMarks.GetById(CardData.MarkId);
		if (OnMarkSet != null)
		{
			OnMarkSet(this);
		}
	}
	
	public void PushHighlight(HighlightType a_type)
	{
		if (OnShowHighlight != null)
		{
			OnShowHighlight(a_type);
		}
	}
	
	public void PopHighlight(bool a_popAll = false)
	{
		if (OnHideHighlight != null)
		{
			OnHideHighlight(a_popAll);
		}
	}

	/// <summary>
	/// PushNew and PopNew form a counter; listeners react to each change.
	/// </summary>
	public void PushNew()
	{
		m_newCounter++;
		if (OnPushNew != null)
		{
			OnPushNew(this);
		}
	}
	
	public void PopNew()
	{
		m_newCounter--;
		// Clamped at zero, so an extra PopNew can't leave the counter negative.
		if (m_newCounter < 0)
		{
			m_newCounter = 0;
		}
		if (OnPopNew != null)
		{
			OnPopNew(this);
		}
	}

	/// <summary>
	/// Builds a new CardData from the current one; Title holds the override key, or empty when
	/// there is no override, which Load reads as no override.
	/// </summary>
	public virtual Fentera.Data.CardData Save()
	{
		Fentera.Data.CardData cardData = new Fentera.Data.CardData(CardData);
		string title = string.Empty;
		if (m_overrideTitle != null)
		{
			title = m_overrideTitle.Key;
		}
		cardData.Title = title;
		if (m_blackboard != null)
		{
			cardData.BlackboardData = m_blackboard.Save();
		}
		CardSortMethod component = GetComponent<CardSortMethod>();
		if (component != null)
		{
			cardData.SortMethodData = component.Save();
		}
		return cardData;
	}

	/// <summary>
	/// CardData is replaced by CloneCardData's result before the rest is applied; the MapAppendage
	/// component is added only when missing, and the mark is looked up only when an AssetManager
	/// exists.
	/// </summary>
	public virtual void Load(Fentera.Data.CardData a_data)
	{
		CardData = CloneCardData(a_data);
		if (!string.IsNullOrEmpty(a_data.Title))
		{
			SetOverrideTitle(a_data.Title);
		}
		if (m_blackboard != null)
		{
			m_blackboard.Load(CardData.BlackboardData);
		}
		if (CardData.MapAppendage && GetComponent<MapAppendage>() == null)
		{
			gameObject.AddComponent<MapAppendage>();
		}
		if (CardData.SortMethodData != null)
		{
			CardSortMethod.Load(this, CardData.SortMethodData);
		}
		if (!string.IsNullOrEmpty(CardData.MarkId) && AssetManager.Instance != null)
		{
			m_mark = AssetManager.Instance.CardMarks.GetById(CardData.MarkId);
		}
	}
	
	public virtual Fentera.Data.CardData CloneCardData(Fentera.Data.CardData a_data)
	{
		return new Fentera.Data.CardData(a_data);
	}

	/// <summary>
	/// Returns the first clip whose Id matches, or null.
	/// </summary>
	public VoiceClip GetBespokeVoiceClip(string a_id)
    {
		foreach (BespokeVoiceClip bespokeVoiceClip in m_bespokeVoiceClips)
		{
			if (bespokeVoiceClip.Id == a_id)
            {
				return bespokeVoiceClip.Clip;
            }
		}
		return null;
	}

	/// <summary>
	/// Null without an appearance; the instance id's hash keeps the same card on the same material
	/// variant each time it is rebuilt.
	/// </summary>
	public Material GetDefaultMaterial()
	{
		if (Appearance == null)
		{
			return null;
		}
		return Appearance.GetMaterial(Rarity, CardData.InstanceId.GetHashCode());
	}
	
	public void SubscribeEventListeners()
	{
		SubscribeEventListeners(this, m_eventListeners);
	}
	
	public void UnsubscribeEventListeners()
	{
		UnsubscribeEventListeners(this, m_eventListeners);
	}
	
	protected virtual bool CanTriggerEvents(EventListener a_listener)
	{
		return true;
	}
	
	public void OnSee()
	{
		if (OnSeen != null)
		{
			OnSeen(this);
		}
	}

	/// <summary>
	/// Collects every task reachable from the card. It takes the tasks of direct holders and
	/// proxies, then walks the worklist front to back, adding the tasks of any task that is itself
	/// a holder or proxy. The visited set stops repeats and cycles, and null entries are left out
	/// of the result.
	/// </summary>
	public List<Task> GetAllTasks()
	{
		List<Task> worklist = new List<Task>();
		IEnumerable<ITaskHolder> taskHolders = EnumerateTaskHolders();
		foreach (ITaskHolder holder in taskHolders)
		{
			worklist.AddRange(holder.Tasks);
		}
		IEnumerable<ITaskHolderProxy> taskHolderProxies = EnumerateTaskHolderProxies();
		foreach (ITaskHolderProxy proxy in taskHolderProxies)
		{
			ProcessTaskHolderProxy(proxy, worklist);
		}
		List<Task> result = new List<Task>();
		HashSet<Task> visited = new HashSet<Task>();
		while (worklist.Count > 0)
		{
			// Example: holders give [A, B], and A holds [C, B]. Processing A appends C and B, then
			// B, C and the second B follow; the second B is already visited, so the result is [A,
			// B, C].
			Task task = worklist[0];
			if (!visited.Contains(task))
			{
				visited.Add(task);
				if (task is ITaskHolder taskHolder)
				{
					worklist.AddRange(taskHolder.Tasks);
				}
				if (task is ITaskHolderProxy taskHolderProxy)
				{
					ProcessTaskHolderProxy(taskHolderProxy, worklist);
				}
				if (task != null)
				{
					result.Add(task);
				}
			}
			worklist.RemoveAt(0);
		}
		return result;
	}

	/// <summary>
	/// Non-null event listeners first, then non-null meta modifiers when the card has them.
	/// </summary>
	protected virtual IEnumerable<ITaskHolder> EnumerateTaskHolders()
	{
		foreach (EventListener eventListener in m_eventListeners)
		{
			if (eventListener != null)
			{
				yield return eventListener;
			}
		}
		if (this is IMetaModifierOwner metaModifierOwner)
		{
			List<MetaModifier> metaModifiers = metaModifierOwner.MetaModifiers;
			for (int i = 0; i < metaModifiers.Count; i++)
			{
				MetaModifier metaModifier = metaModifiers[i];
				if (metaModifier != null)
				{
					yield return metaModifier;
				}
			}
		}
	}

	protected virtual IEnumerable<ITaskHolderProxy> EnumerateTaskHolderProxies()
	{
		yield break;
	}

	/// <summary>
	/// Recurses through nested proxies, appending tasks in place; no visited set is kept here.
	/// </summary>
	private void ProcessTaskHolderProxy(ITaskHolderProxy a_taskHolderProxy, List<Task> a_tasks)
	{
		foreach (ITaskHolder taskHolder in a_taskHolderProxy.GetTaskHolders())
		{
			a_tasks.AddRange(taskHolder.Tasks);
		}
		foreach (ITaskHolderProxy taskHolderProxy in a_taskHolderProxy.GetTaskHolderProxies())
		{
			ProcessTaskHolderProxy(taskHolderProxy, a_tasks);
		}
	}

	public IEnumerable<Card> GetAllCards()
	{
		List<Task> allTasks = GetAllTasks();
		return GetAllCards(allTasks);
	}
	
	/// <summary>
	/// Gathers cards from the card's holders, its proxies and the given tasks, then removes
	/// duplicates with Distinct.
	/// </summary>
	public IEnumerable<Card> GetAllCards(List<Task> a_cardTasks)
	{
		List<Card> cards = new List<Card>();
		IEnumerable<ICardHolder> cardHolders = EnumerateCardHolders();
		foreach (ICardHolder holder in cardHolders)
		{
			cards.AddRange(holder.GetCards());
		}
		IEnumerable<ICardHolderProxy> cardHolderProxies = EnumerateCardHolderProxies();
		foreach (ICardHolderProxy proxy in cardHolderProxies)
		{
			ProcessCardHolderProxy(proxy, cards);
		}
		for (int i = 0; i < a_cardTasks.Count; i++)
		{
			Task task = a_cardTasks[i];
			if (task is ICardHolder cardHolder)
			{
				cards.AddRange(cardHolder.GetCards());
			}
			if (task is ICardHolderProxy cardHolderProxy)
			{
				ProcessCardHolderProxy(cardHolderProxy, cards);
			}
		}

		return cards.Distinct<Card>();
	}

	/// <summary>
	/// The card itself is a holder, yielding its alias, followed by the blackboard when one is set.
	/// </summary>
	protected virtual IEnumerable<ICardHolder> EnumerateCardHolders()
	{
		yield return this;
		if (m_blackboard != null)
		{
			yield return new BlackboardCardHolder(m_blackboard);
		}
	}

	protected virtual IEnumerable<ICardHolderProxy> EnumerateCardHolderProxies()
	{
		if (m_tokenOwner != null)
		{
			yield return m_tokenOwner;
		}
	}

	private void ProcessCardHolderProxy(ICardHolderProxy a_cardHolderProxy, List<Card> a_cards)
	{
		foreach (ICardHolder cardHolder in a_cardHolderProxy.GetCardHolders())
		{
			a_cards.AddRange(cardHolder.GetCards());
		}
		foreach (ICardHolderProxy cardHolderProxy in a_cardHolderProxy.GetCardHolderProxies())
		{
			ProcessCardHolderProxy(cardHolderProxy, a_cards);
		}
	}

	public IEnumerable<CardSet> GetAllCardSets()
	{
		List<Task> allTasks = GetAllTasks();
		return GetAllCardSets(allTasks);
	}
	
	/// <summary>
	/// Same gathering as GetAllCards, but proxies are read one level deep: their holders are used,
	/// and nested proxies are not followed.
	/// </summary>
	public IEnumerable<CardSet> GetAllCardSets(List<Task> a_cardTasks)
	{
		List<CardSet> cardSets = new List<CardSet>();
		IEnumerable<ICardSetHolder> cardSetHolders = EnumerateCardSetHolders();
		foreach (ICardSetHolder holder in cardSetHolders)
		{
			cardSets.AddRange(holder.GetCardSets());
		}
		IEnumerable<ICardSetHolderProxy> cardSetHolderProxies = EnumerateCardSetHolderProxies();
		foreach (ICardSetHolderProxy proxy in cardSetHolderProxies)
		{
			foreach (ICardSetHolder proxyHolder in proxy.GetCardSetHolders())
			{
				cardSets.AddRange(proxyHolder.GetCardSets());
			}
		}
		for (int i = 0; i < a_cardTasks.Count; i++)
		{
			Task task = a_cardTasks[i];
			if (task is ICardSetHolder cardSetHolder)
			{
				cardSets.AddRange(cardSetHolder.GetCardSets());
			}
			if (task is ICardSetHolderProxy cardSetHolderProxy)
			{
				foreach (ICardSetHolder proxyHolder in cardSetHolderProxy.GetCardSetHolders())
				{
					cardSets.AddRange(proxyHolder.GetCardSets());
				}
			}
		}

		return cardSets.Distinct<CardSet>();
	}

	protected virtual IEnumerable<ICardSetHolder> EnumerateCardSetHolders()
	{
		if (m_blackboard != null)
		{
			yield return new BlackboardCardHolder(m_blackboard);
		}
	}

	protected virtual IEnumerable<ICardSetHolderProxy> EnumerateCardSetHolderProxies()
	{
		yield break;
	}

	public void TriggerDiscard()
	{
		OnDiscard();
	}

	/// <summary>
	/// When the rarity override was flagged to reset, it is cleared and the appearance re-resolved.
	/// The blackboard returns to defaults and its fields are filled and applied again, as on
	/// creation.
	/// </summary>
	protected virtual void OnDiscard()
	{
		if (CardData.ResetOverrideOnDiscard)
		{
			CardData.OverrideRarity = -1;
			CardData.ResetOverrideOnDiscard = false;
			Appearance = AppearanceLink.Resolve();
		}
		if (m_blackboard != null)
		{
			m_blackboard.ResetToDefault();
			UpdateBBFields();
			BlackboardInit component = m_blackboard.GetComponent<BlackboardInit>();
			if (component != null)
			{
				component.UpdateBBFields();
				component.Apply();
			}
		}
	}
	
	/// <summary>
	/// Card fields are written first, then trait fields, so a trait can set a key the card also
	/// writes.
	/// </summary>
	public void UpdateBBFields()
	{
		BBParameter.SetBBFields(this, m_blackboard);
		UpdateTraitBBFields();
	}
	
	public virtual void UpdateTraitBBFields()
	{
		CardTrait.UpdateBBFields(m_cardTraits, m_blackboard, base.gameObject);
	}
	
	/// <summary>
	/// Marks this card as the token appearance owner when its token owner forces the look or can
	/// give tokens; otherwise clears the mark and returns null.
	/// </summary>
	public virtual TokenAppearance GetTokenAppearance()
	{
		if (TokenOwner != null)
		{
			if (TokenOwner.ForceTokenAppearance || TokenOwner.CanGiveTokens(TokenOwner, ProfileManager.Instance.Profile))
			{
				m_tokenAppearanceOwner = CardData.Id;
				return TokenOwner.AppearancePrefab;
			}
		}
		m_tokenAppearanceOwner = string.Empty;
		return null;
	}
	
	/// <summary>
	/// Shard appearance needs a shard type, a shard the profile can still get, and no match with
	/// the current bet type; otherwise it clears the owner mark.
	/// </summary>
	public virtual TokenAppearance GetShardAppearance()
	{
		if (!ShardManager.DISABLE_SHARDS)
		{
			if (ShardType != null && ShardManager.CanGiveShard(this, ProfileManager.Instance.Profile) && !ShardManager.Instance.MatchesBetType(this))
			{
				m_shardAppearanceOwner = CardData.Id;
				return ShardType.ShardAppearance;
			}
			m_shardAppearanceOwner = string.Empty;
		}
		return null;
	}
	
	protected void UpdateArtFill(float a_value)
	{
		if (OnUpdateArtFill != null)
		{
			OnUpdateArtFill(a_value);
		}
	}
	
	private void CacheTitle()
	{
		m_cachedTitle = GetCacheTitle();
	}
	
	/// <summary>
	/// A null key clears the override. The cached title is refreshed before listeners hear of it,
	/// so CachedTitle is current in OnTitleSet.
	/// </summary>
	private void SetOverrideTitle(string a_key)
	{
		if (a_key != null)
		{
			m_overrideTitle = new StringLink(a_key);
		}
		else
		{
			m_overrideTitle = null;
		}
		CacheTitle();
		if (OnTitleSet != null)
		{
			OnTitleSet(this, Title);
		}
	}
	
	public void SetOverrideTitle(IStringLibraryReader a_reader)
	{
		string key = null;
		if (a_reader != null)
		{
			key = a_reader.Key;
		}
		SetOverrideTitle(key);
	}
	
	/// <summary>
	/// Resolves the appearance for the current rarity and acts only when it changed. The template
	/// is rebuilt only if one exists; with a_triggerString it plays the sting and an effect named
	/// from the rarity, such as "rarity_set_platinum".
	/// </summary>
	public void UpdateRarityAppearance(bool a_triggerString)
	{
		CardAppearance cardAppearance = AppearanceLink.Resolve();
		if (m_appearance != cardAppearance)
		{
			Appearance = cardAppearance;
			if (CardTemplate != null)
			{
				BuildCardTemplate();
			}
			if (a_triggerString)
			{
				TriggerSting(Sting);
				TriggerEffect("rarity_set_" + Rarity.ToString().ToLower());
			}
		}
	}

	public IStatModSource StatModSource
	{
		get
		{
			return this;
		}
	}

	/// <summary>
	/// A non-empty JSON title replaces the inspector-serialized title after Unity deserializes the
	/// card.
	/// </summary>
	public virtual void OnAfterDeserialize()
	{
		if (!string.IsNullOrEmpty(m_serializedTitle))
		{
			m_titleVariableString = JSONSerializer.Deserialize<VariableString>(m_serializedTitle);
		}
	}

	public virtual void OnBeforeSerialize()
	{
	}

	/// <summary>
	/// The card-type keyword, if any, comes before the authored ones; duplicates are not removed.
	/// </summary>
	public virtual IEnumerable<Keyword> Keywords
	{
		get
		{
			foreach (Keyword keyword in GetKeywordsFromCardType(CardType))
			{
				yield return keyword;
			}
			foreach (Keyword keyword in m_keywords)
			{
				yield return keyword;
			}
		}
	}

	public virtual IEnumerable<IValidatable> Validatables
	{
		get
		{
			foreach (CardTrait cardTrait in m_cardTraits)
			{
				yield return cardTrait;
			}
		}
	}

	/// <summary>
	/// Reports more than one Blackboard, each task error, and each null trait. For encounter cards,
	/// tasks are first bound to the encounter prefab's graph so they validate in that context.
	/// </summary>
	public virtual void Validate(UnityEngine.Object a_context, Action<UnityEngine.Object, string> a_failCallback = null)
	{
		Blackboard[] components = GetComponents<Blackboard>();
		string message;
		if (components.Length > 1)
		{
			message = "Card as multiple blackboards";
			a_failCallback?.Invoke(this, message);
		}
		EncounterCard self = this as EncounterCard;
		List<Task> allTasks = GetAllTasks();
		for (int i = 0; i < allTasks.Count; i++)
		{
			if (self != null)
			{
                Encounter encounterPrefab = self.EncounterPrefab;
				if (encounterPrefab != null)
                {
					allTasks[i].SetOwnerSystem(encounterPrefab.graph);
				}
			}
			string taskError = allTasks[i].Validate();
			if (!string.IsNullOrEmpty(taskError) && a_failCallback != null)
			{
				a_failCallback.Invoke(this, " Card (owner: " + ((!(self != null)) ? "N/A" : self.Design.Owner.ToString()) + ") has TASK ERROR: " + taskError);
			}
		}
		UpdateBBFields();
		foreach (CardTrait cardTrait in m_cardTraits)
		{
			if (cardTrait == null || cardTrait.Trait == null)
			{
				string nullTraitMessage = "Card has a null CardTrait";
				a_failCallback?.Invoke(this, nullTraitMessage);
			}
		}
	}
	
	public string AssetId
	{
		get
		{
			return (CardData == null) ? string.Empty : CardData.Id;
		}
	}

	public string AssetGuid
	{
		get
		{
			return m_assetGuid;
		}
	}

	/// <summary>
	/// Yields the six fixed clips even when they are null, then each bespoke clip.
	/// </summary>
	public virtual IEnumerable<IVoiceClip> VoiceClips
	{
		get
		{
			yield return m_activationVoiceClip;
			yield return m_zoomVoiceClip;
			yield return m_addToDeckVoiceClip;
			yield return m_tokenWinVoiceClip;
			yield return m_tokenLoseVoiceClip;
			yield return m_tokenActivateVoiceClip;
			if (m_bespokeVoiceClips != null)
			{
				BespokeVoiceClip[] bespokeVoiceClips = m_bespokeVoiceClips;
				foreach (BespokeVoiceClip bespokeVoiceClip in bespokeVoiceClips)
				{
					yield return bespokeVoiceClip.Clip;
				}
			}
		}
	}

	/// <summary>
	/// Yields the alias card when one is set, so GetAllCards includes it.
	/// </summary>
	public virtual IEnumerable<Card> GetCards()
	{
		if (!m_alias.IsNull)
		{
			yield return m_alias.Resolve();
		}
	}

	public void OnLanguageChanged(string a_language)
	{
		CacheTitle();
	}
}
