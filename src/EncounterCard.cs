/*
 * An encounter card sits on the map and, when activated, runs an encounter prefab or only reveals
 * itself. If Encounter.StartPrefabLoad accepts the link, activation is a chain of callbacks. The
 * card is dealt to the encounter container and revealed, a coroutine waits for the prefab and
 * instantiates it, and when it ends the display is discarded, any bet is lost and spawner cards
 * are returned. The card then goes back to its slot or is discarded, and two post-encounter events
 * fire before EndActivate. Activation count, revealed, hide and repeat flags survive Save/Load.
 * Referenced cards, filtered by an exclusion list, feed GetCards and the token and shard
 * appearance fallbacks.
 */
using Fentera;
using Fentera.Data;
using NodeCanvas.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

public class EncounterCard : Card, IEncounterSource
{
	public delegate void TokenSpriteRefreshHandler(Card a_card);

	[Serializable]
	public class DesignData
	{
		[EnumFlag]
		public DesignType Types;

		public DesignOwner Owner;

		public DesignState State;
	}

	/// <summary>
	/// Values are single bits so the EnumFlag field Types can hold several at once; for example
	/// Story and Challenge together store 6.
	/// </summary>
	public enum DesignType
	{
		Utility = 1,
		Story = 2,
		Challenge = 4,
		Other = 8,
		Nested = 0x10
	}

	public enum DesignOwner
	{
		None,
		Anna,
		Cade,
		Courtney,
		Liam,
		Olga
	}

	public enum DesignState
	{
		Idea,
		Draft,
		ReadyForDesignReview,
		DesignReviewed,
		ReadyForTextReview,
		TextReviewed,
		Done
	}

	/// <summary>
	/// CanRepeat treats CanRepeat and ModifiedCanRepeat as repeatable and every other value, None
	/// included, as not.
	/// </summary>
	public enum RepeatableStateType
	{
		CantRepeat,
		CanRepeat,
		ModifiedCantRepeat,
		ModifiedCanRepeat,
		None
	}

	public delegate void EncounterCardDelegate(EncounterCard a_encounterCard);

	public class RevealData
	{
		public IEnumerable<EncounterCard> Cards;

		public float Duration = 0.5f;

		public bool AutoDelay = true;

		public Func<CardContainer, string> GetFlightPath;

		public Action<CardContainer> OnReposition;

		public Func<CardContainer, string> GetContainerEffect;

		public Action<IEnumerable<Card>> Callback;
	}

	public enum StingType
	{
		Neutral,
		Lucky,
		Event,
		Chance,
		Combat,
		Dire,
		Misery,
		Stairs,
		Boss,
		Shop,
		Positive,
		Silent,
		Campfire,
		StairsSpecial
	}

	[Serializable]
	public class CompanionVoiceClip
	{
		public CompanionType Companion;

		public VoiceClip Clip;
	}

	public static readonly int MaxFameRating = 3;

	[SerializeField]
	private Fentera.Data.EncounterCardData m_cardData;

	/// <summary>
	/// Asset bundle link to the Encounter prefab; it is passed to ResolveEncounterPrefab,
	/// StartPrefabLoad and WaitForPrefabLoad together with m_encounterPrefabLoad.
	/// </summary>
	[SerializeField]
	[AssetBundleLink(typeof(Encounter), "encounters", true)]
	private string m_encounter;

	[SerializeField]
	private DesignData m_designData;

	[SerializeField]
	private RepeatableStateType m_repeatable;

	[SerializeField]
	private StingType m_sting;

	[SerializeField]
	private int m_fameRating;

	[SerializeField]
	private CardLink[] m_referencedCards;

	/// <summary>
	/// FormerlySerializedAs lets Unity load data saved under the old field name into this field.
	/// Entries are matched against m_referencedCards by AssetGuid only.
	/// </summary>
	[FormerlySerializedAs("m_tokenAppearanceExclusionList")]
	[SerializeField]
	private CardLink[] m_referencedCardsExclusionList;

	/// <summary>
	/// Checked by HasActionTask, which drives CanOverrideRepeat and IsTransitionCard.
	/// </summary>
	[SerializeField]
	private SerializableSystemType[] m_taskTypes;

	[SerializeField]
	private string m_musicTrigger;

	[SerializeField]
	private CompanionVoiceClip[] m_companionVoiceClips;

	[SerializeField]
	private bool m_fullColour;

	private bool m_revealed;

	private bool m_hasBeenDiscarded;

	/// <summary>
	/// Incremented once per finished activation and cleared by ResetState, so a discard resets
	/// Complete.
	/// </summary>
	private int m_activationCount;

	/// <summary>
	/// Set false by OnDiscard when the card is discarded while its activation is running, so
	/// OnActivate_EncounterReturnCards skips Return and does not move the card again; it is reset
	/// to true there and at the start of each prefab activation.
	/// </summary>
	private bool m_returnAfterActivate = true;

	private Encounter.PrefabLoad m_encounterPrefabLoad = new Encounter.PrefabLoad();

	/// <summary>
	/// Guards GetTokenAppearance, which asks referenced cards for their appearance; if that leads
	/// back to this card, the nested call returns null instead of recursing.
	/// </summary>
	private bool m_reentrantTokenAppearance;

	private bool m_reentrantShardAppearance;

	private bool m_hideToken;

	private bool m_hideShard;

	private bool m_discardOnComplete;

	/// <summary>
	/// Invoked through UpdateRevealedAppearance on reveal and on Return.
	/// </summary>
	public EncounterCardDelegate OnUpdateRevealedAppearance;

	public override CardData CardData
	{
		get
		{
			return m_cardData;
		}
		protected set
		{
			m_cardData = value as EncounterCardData;
		}
	}

	public override CardType CardType => global::CardType.Encounter;

	public override bool AlwaysSeen => false;

	protected virtual Transform EncounterSpawn => LevelManager.Instance.CurrentLevel.PlayerSpawn;

	public string Id => CardData.Id;

	public DesignData Design => m_designData;

	/// <summary>
	/// Example: ModifiedCanRepeat and CanRepeat give true; CantRepeat, ModifiedCantRepeat and None
	/// give false.
	/// </summary>
	public bool CanRepeat
	{
		get
		{
			if (m_repeatable != RepeatableStateType.ModifiedCanRepeat)
			{
				return m_repeatable == RepeatableStateType.CanRepeat;
			}
			return true;
		}
	}

	public RepeatableStateType Repeatable
	{
		set
		{
			m_repeatable = value;
		}
	}

	public bool Revealed => m_revealed;

	public bool HideToken
	{
		get
		{
			return m_hideToken;
		}
		set
		{
			m_hideToken = value;
		}
	}

	public bool HideShard
	{
		get
		{
			return m_hideShard;
		}
		set
		{
			m_hideShard = value;
		}
	}

	public bool DiscardOnComplete
	{
		get
		{
			return m_discardOnComplete;
		}
		set
		{
			m_discardOnComplete = value;
		}
	}

	public bool CanOverrideRepeat => HasActionTask<RepeatEncounterOverrideTask>();

	public bool IsTransitionCard => HasActionTask<ITransitionCardTask>();

	public int ActivationCount => m_activationCount;

	public int FameRating => m_fameRating;

	public bool IsAdvancementCard
	{
		get
		{
			return m_cardData.IsAdvancementCard;
		}
		set
		{
			m_cardData.IsAdvancementCard = value;
		}
	}

	public override Type ActivationConfigType => typeof(EncounterCardActivationConfig);

	public Encounter EncounterPrefab => Encounter.ResolveEncounterPrefab(m_encounter, m_encounterPrefabLoad, this);

	public string EncounterAssetBundleLink => m_encounter;

	public bool FullColour => m_fullColour;

	public override string Sting
	{
		get
		{
			// A non-empty base sting wins; otherwise the enum name is lowercased, so StairsSpecial
			// yields "sting_stairsspecial".
			string sting = base.Sting;
			if (!string.IsNullOrEmpty(sting))
			{
				return sting;
			}
			return "sting_" + m_sting.ToString().ToLower();
		}
	}

	public IEnumerable<Card> ReferencedCards
	{
		get
		{
			// Lazily enumerated, so excluded links are skipped and links that resolve to null
			// (Unity null) are dropped on every pass.
			if (m_referencedCards != null)
			{
				for (int i = 0; i < m_referencedCards.Length; i++)
				{
					CardLink cardLink = m_referencedCards[i];
					if (IsCardReferenceExcluded(cardLink))
					{
						continue;
					}
					Card card = cardLink.Resolve();
					if (!(card == null))
					{
						yield return card;
					}
				}
			}
		}
	}

	public bool Complete
	{
		get
		{
			// A card never activated is not complete even when it cannot repeat; after one
			// activation it is complete unless CanRepeat holds.
			if (m_activationCount > 0)
			{
				return !CanRepeat;
			}
			return false;
		}
	}

	public override IEnumerable<Keyword> Keywords
	{
		get
		{
			foreach (Keyword keyword in base.Keywords)
			{
				yield return keyword;
			}
		}
	}

	public void IncreaseActivationCount()
	{
		m_activationCount++;
	}

	/// <summary>
	/// Only cards not yet revealed are revealed and passed on. With none, or all in hidden map
	/// slots, no container is repositioned and the callback runs at once with that list, possibly
	/// empty, and no reveal event fires. Otherwise the containers are repositioned, then
	/// CardEventOnEncounterCardRevealed fires, then the callback.
	/// </summary>
	public static void Reveal(RevealData a_data)
	{
		List<Card> revealedCards = new List<Card>();
		List<CardContainer> repositionContainers = new List<CardContainer>();
		foreach (EncounterCard card in a_data.Cards)
		{
			if (!card.Revealed)
			{
				card.Reveal();
				revealedCards.Add(card);
				MapLayoutSlot mapLayoutSlot = card.Container as MapLayoutSlot;
				// Cards in hidden map slots still count as revealed but their slot is not
				// repositioned; ContainsRef keeps each container once even when several revealed
				// cards share it.
				if (mapLayoutSlot == null || !mapLayoutSlot.Hidden)
				{
					if (!repositionContainers.ContainsRef(card.Container))
					{
						repositionContainers.Add(card.Container);
					}
				}
			}
		}
		if (repositionContainers.Count > 0)
		{
			float maxDelay = 0f;
			// With AutoDelay set the batch gets a maximum delay of 0.5 s; otherwise both delays
			// are 0.
			if (a_data.AutoDelay && repositionContainers.Count > 0)
			{
				maxDelay = 0.5f;
			}
			CardContainer.RepositionCards(new BatchRepositionCardsProcess.Data
			{
				Containers = repositionContainers,
				Duration = a_data.Duration,
				MinDelay = 0f,
				MaxDelay = maxDelay,
				GetFlightPath = a_data.GetFlightPath,
				OnReposition = a_data.OnReposition,
				GetContainerEffect = a_data.GetContainerEffect,
				Callback = delegate
				{
					OnRevealReposition(revealedCards, a_data.Callback);
				}
			});
		}
		else if (a_data.Callback != null)
		{
			a_data.Callback(revealedCards);
		}
	}

	private static void OnRevealReposition(List<Card> a_revealedCards, Action<IEnumerable<Card>> a_callback)
	{
		EventManager.Trigger<CardEventOnEncounterCardRevealed>(Agent.Null, delegate
		{
			OnRevealRepositionComplete(a_revealedCards, a_callback);
		});
	}

	private static void OnRevealRepositionComplete(List<Card> a_revealedCards, Action<IEnumerable<Card>> a_callback)
	{
		if (a_callback != null)
		{
			a_callback(a_revealedCards);
		}
	}

	public override CardData Save()
	{
		EncounterCardData encounterCardData = new EncounterCardData(base.Save());
		encounterCardData.ActivationCount = m_activationCount;
		encounterCardData.Revealed = Revealed;
		// The repeat state is stored as its enum integer and cast back in Load.
		encounterCardData.Repeatable = (int)m_repeatable;
		encounterCardData.HideToken = HideToken;
		encounterCardData.HideShard = HideShard;
		encounterCardData.DiscardOnComplete = m_discardOnComplete;
		return encounterCardData;
	}

	public override void Load(CardData a_data)
	{
		base.Load(a_data);
		if (a_data is EncounterCardData encounterCardData)
		{
			m_activationCount = encounterCardData.ActivationCount;
			// Hide flags and repeat state are restored before Reveal so the appearance handler it
			// invokes sees them; a saved unrevealed card leaves m_revealed as it was.
			HideToken = encounterCardData.HideToken;
			HideShard = encounterCardData.HideShard;
			Repeatable = (RepeatableStateType)encounterCardData.Repeatable;
			if (encounterCardData.Revealed)
			{
				Reveal();
			}
			m_discardOnComplete = encounterCardData.DiscardOnComplete;
		}
	}

	public override CardData CloneCardData(CardData a_data)
	{
		return new EncounterCardData(a_data);
	}

	public VoiceClip GetCompanionVoiceClip(Companion a_companion, int a_index)
	{
		int matchIndex = 0;
		CompanionType companionType = a_companion.CompanionType;
		CompanionVoiceClip[] companionVoiceClips = m_companionVoiceClips;
		foreach (CompanionVoiceClip companionVoiceClip in companionVoiceClips)
		{
			// The short-circuit means matchIndex advances only on entries whose flags match the
			// companion, so a_index counts matching clips only. Example: with entries flagged A,
			// B, A|B and companion A, index 1 returns the third entry. An index past the last
			// match returns null.
			if ((companionVoiceClip.Companion & companionType) != 0 && matchIndex++ == a_index)
			{
				return companionVoiceClip.Clip;
			}
		}
		return null;
	}

	/// <summary>
	/// Yields the base card set first, then the filtered referenced cards.
	/// </summary>
	public override IEnumerable<Card> GetCards()
	{
		foreach (Card card in base.GetCards())
		{
			yield return card;
		}
		foreach (Card card in ReferencedCards)
		{
			yield return card;
		}
	}

	protected override IEnumerable<ITaskHolderProxy> EnumerateTaskHolderProxies()
	{
		foreach (ITaskHolderProxy taskHolderProxy in base.EnumerateTaskHolderProxies())
		{
			yield return taskHolderProxy;
		}
		// The prefab is resolved on each enumeration and added as an extra task holder only when
		// it resolves.
		Encounter encounter = EncounterPrefab;
		if (encounter != null)
		{
			yield return TaskHolderProxy.Make(encounter);
		}
	}

	protected override IEnumerable<ICardHolderProxy> EnumerateCardHolderProxies()
	{
		foreach (ICardHolderProxy proxy in base.EnumerateCardHolderProxies())
		{
			yield return proxy;
		}
		Encounter encounter = EncounterPrefab;
		if (!(encounter == null))
		{
			yield return CardHolderProxy.Make(encounter);
		}
	}

	protected override void OnActivate(Action<Card> a_callback)
	{
		// If StartPrefabLoad returns false, the else branch reveals the card in place with its map
		// slot animation, counts the activation and fires the post-encounter events without
		// dealing or returning the card.
		if (Encounter.StartPrefabLoad(m_encounter, m_encounterPrefabLoad))
		{
			m_returnAfterActivate = true;
			UISelection.BlockSelection(Selectable);
			CardContainer encounterContainer = DeckManager.Instance.EncounterContainer;
			FlightPath flightPath = null;
			// With an encounter already on the stack this one interrupts it: it flies on the
			// interrupt path and the encounter menu, already pushed, is not pushed again.
			// Otherwise the menu is pushed and the deal uses the default path.
			if (Encounter.EncounterStack.Count > 0)
			{
				flightPath = CardTableManager.Instance.EncounterInterruptFlightPath;
			}
			else
			{
				MenuManager.Instance.Push(MenuManager.Instance.EncounterMenu);
			}
			Deal(new DealData
			{
				Card = this,
				ToContainer = encounterContainer,
				FlightPath = flightPath,
				Callback = delegate
				{
					OnActivate_EncounterArrived(a_callback);
				}
			});
		}
		else
		{
			Reveal(new RevealData
			{
				Cards = new EncounterCard[1]
				{
					this
				},
				OnReposition = PlayEmptyRevealAnim,
				GetContainerEffect = ((CardContainer cc) => cc.CardPositionFlightPath),
				Callback = delegate(IEnumerable<Card> c)
				{
					OnActivate_EmptyRevealed(c, a_callback);
				}
			});
		}
	}

	private IEnumerator OnActivate_EncounterWaitAndStart(Action<Card> a_callback)
	{
		// The prefab is instantiated only after its load finishes, after the music trigger, and
		// after any pending voice text delay.
		yield return StartCoroutine(Encounter.WaitForPrefabLoad(m_encounterPrefabLoad));
		if (!string.IsNullOrEmpty(m_musicTrigger))
		{
			TriggerEffect(m_musicTrigger);
		}
		float textDelay = Voice.Instance.CalculateTextDelay();
		if (textDelay > 0f)
		{
			yield return new WaitForSeconds(textDelay);
		}
		Encounter encounter = UnityEngine.Object.Instantiate(EncounterPrefab);
		CardTableManager.Instance.EncounterPanel.AttachEncounter(encounter);
		encounter.Begin(this, delegate
		{
			OnActivate_EncounterEnd(encounter, a_callback);
		});
	}

	/// <summary>
	/// Fires SimpleEventPostEncounter, then CardEventPostEncounter, and only after both calls
	/// EndActivate.
	/// </summary>
	private void OnActivate_PostEncounter(Action<Card> a_callback)
	{
		EventManager.Trigger<SimpleEventPostEncounter>(Agent.Make(this), delegate
		{
			OnActivate_PostEncounterCardEvent(a_callback);
		});
	}

	private void OnActivate_PostEncounterCardEvent(Action<Card> a_callback)
	{
		EventManager.Trigger<CardEventPostEncounter>(Agent.Make(this), delegate
		{
			OnActivate_End(a_callback);
		});
	}

	private void OnActivate_End(Action<Card> a_callback)
	{
		EndActivate(a_callback);
	}

	private void OnActivate_EncounterArrived(Action<Card> a_callback)
	{
		Reveal(new RevealData
		{
			Cards = new EncounterCard[1]
			{
				this
			},
			Callback = delegate(IEnumerable<Card> c)
			{
				OnActivate_EncounterReveal(c, a_callback);
			}
		});
		TriggerSting(Sting);
	}

	private void OnActivate_EncounterReveal(IEnumerable<Card> a_revealedCards, Action<Card> a_callback)
	{
		StartCoroutine(OnActivate_EncounterWaitAndStart(a_callback));
	}

	private void OnActivate_EncounterEnd(Encounter a_encounter, Action<Card> a_callback)
	{
		// Counting first means Complete is already true for a non-repeatable card when the later
		// events and Return run.
		IncreaseActivationCount();
		// The stop effect is sent only when this card started music in
		// OnActivate_EncounterWaitAndStart.
		if (!string.IsNullOrEmpty(m_musicTrigger))
		{
			TriggerEffect("encounter_music_stop");
		}
		CardTableManager.Instance.EncounterPanel.DetachEncounter(a_encounter);
		UISelection.BlockSelection(Map.Instance.SelectableGroup);
		DeckManager.Instance.DisplayContainer.DiscardAll(delegate
		{
			OnActivate_EncounterLoseBet(a_callback);
		});
		// Destroy runs right after DiscardAll is started, not in its callback, so later steps must
		// not touch the encounter object.
		UnityEngine.Object.Destroy(a_encounter.gameObject);
	}

	private void OnActivate_EncounterLoseBet(Action<Card> a_callback)
	{
		// At most one bet is lost: a token bet is checked first and a shard bet only when there is
		// no token bet.
		if (TokenManager.Instance.HasBet)
		{
			StartCoroutine(TokenManager.Instance.LoseBet(delegate
			{
				OnActivate_EncounterReturnCards(a_callback);
			}));
		}
		else if (ShardManager.Instance.HasBet)
		{
			StartCoroutine(ShardManager.Instance.LoseBet(delegate
			{
				OnActivate_EncounterReturnCards(a_callback);
			}));
		}
		else
		{
			OnActivate_EncounterReturnCards(a_callback);
		}
	}

	private void OnActivate_EncounterReturnCards(Action<Card> a_callback)
	{
		DeckManager.Instance.ReturnSpawnerCards(DeckManager.Instance.EnemyContainer);
		DeckManager.Instance.ReturnSpawnerCards(DeckManager.Instance.FriendlyContainer);
		// m_returnAfterActivate is false only when the card was discarded during its own
		// activation; the card is then already gone, so Return is skipped.
		if (m_returnAfterActivate)
		{
			Return(delegate
			{
				OnActivate_EncounterComplete(a_callback);
			});
		}
		else
		{
			m_returnAfterActivate = true;
			OnActivate_EncounterComplete(a_callback);
		}
	}

	private void OnActivate_EncounterComplete(Action<Card> a_callback)
	{
		// The menu pushed by the outermost activation is removed only when no encounter is left on
		// the stack.
		if (Encounter.EncounterStack.Count == 0)
		{
			MenuManager.Instance.RemoveMenu(MenuManager.Instance.EncounterMenu);
		}
		OnActivate_PostEncounter(a_callback);
	}

	private void OnActivate_EmptyRevealed(IEnumerable<Card> a_revealedCards, Action<Card> a_callback)
	{
		IncreaseActivationCount();
		OnActivate_PostEncounter(a_callback);
	}

	private void PlayEmptyRevealAnim(CardContainer a_container)
	{
		if (a_container is MapLayoutSlot mapLayoutSlot)
		{
			mapLayoutSlot.PlayRevealAnimation(CardManager.Instance.CardRevealData);
		}
	}

	public void Return(Action<Card, CardContainer> a_callback)
	{
		CardContainer cardContainer = null;
		// The campfire card goes back to the campfire deck. Any other card returns to the active
		// encounter slot and is recorded as engaged, unless its own flag or its activation config
		// asks to discard it. A null target, including a null active slot, leads to Discard.
		if (this == Challenge.Instance.CampfireCard)
		{
			cardContainer = DeckManager.Instance.CampfireDeck;
		}
		else
		{
			Map instance = Map.Instance;
			MapLayoutSlot activeEncounterSlot = instance.ActiveEncounterSlot;
			EncounterCardActivationConfig encounterCardActivationConfig = ActivationConfig as EncounterCardActivationConfig;
			if (!m_discardOnComplete && (encounterCardActivationConfig == null || !encounterCardActivationConfig.DiscardOnComplete))
			{
				cardContainer = activeEncounterSlot;
				instance.RecordEncounterCardEngage(this);
			}
		}
		if (cardContainer != null)
		{
			Deal(this, cardContainer, a_callback);
		}
		else
		{
			Discard(this, a_callback);
		}
		// Called right after the deal or discard starts, not in its callback.
		UpdateRevealedAppearance();
	}

	public override TokenAppearance GetTokenAppearance()
	{
		// The card's own appearance wins. Otherwise the first referenced card that is not a
		// challenge, equipment or companion card and has one supplies it, and its owner is copied.
		// With none found the owner is cleared.
		if (HideToken)
		{
			return null;
		}
		if (m_reentrantTokenAppearance)
		{
			return null;
		}
		m_reentrantTokenAppearance = true;
		TokenAppearance tokenAppearance = base.GetTokenAppearance();
		if (tokenAppearance == null)
		{
			foreach (Card referencedCard in ReferencedCards)
			{
				if (referencedCard is ChallengeCard || referencedCard is EquipmentCard || referencedCard is CompanionCard)
				{
					continue;
				}
				tokenAppearance = referencedCard.GetTokenAppearance();
				if (tokenAppearance != null)
				{
					m_tokenAppearanceOwner = referencedCard.TokenAppearanceOwner;
					break;
				}
			}
		}
		if (tokenAppearance == null)
		{
			m_tokenAppearanceOwner = string.Empty;
		}
		m_reentrantTokenAppearance = false;
		return tokenAppearance;
	}

	public override TokenAppearance GetShardAppearance()
	{
		if (HideShard)
		{
			return null;
		}
		if (m_reentrantShardAppearance)
		{
			return null;
		}
		// Same scheme as GetTokenAppearance with its own guard, except companion cards may supply
		// a shard appearance.
		m_reentrantShardAppearance = true;
		TokenAppearance shardAppearance = base.GetShardAppearance();
		if (shardAppearance == null)
		{
			foreach (Card referencedCard in ReferencedCards)
			{
				if (referencedCard is ChallengeCard || referencedCard is EquipmentCard)
				{
					continue;
				}
				shardAppearance = referencedCard.GetShardAppearance();
				if (shardAppearance != null)
				{
					m_shardAppearanceOwner = referencedCard.ShardAppearanceOwner;
					break;
				}
			}
		}
		if (shardAppearance == null)
		{
			m_shardAppearanceOwner = string.Empty;
		}
		m_reentrantShardAppearance = false;
		return shardAppearance;
	}

	/// <summary>
	/// Links match on AssetGuid alone; with no exclusion list nothing is excluded.
	/// </summary>
	private bool IsCardReferenceExcluded(CardLink a_cardLink)
	{
		bool result = false;
		if (m_referencedCardsExclusionList != null)
		{
			CardLink[] referencedCardsExclusionList = m_referencedCardsExclusionList;
			foreach (CardLink cardLink in referencedCardsExclusionList)
			{
				if (!(cardLink.AssetGuid != a_cardLink.AssetGuid))
				{
					result = true;
					break;
				}
			}
		}
		return result;
	}

	protected override void OnDiscard()
	{
		base.OnDiscard();
		// A non-null ActivationOwner means this discard happens mid-activation; the flag stops the
		// activation chain from returning the card afterwards.
		if (ActivationOwner != null)
		{
			m_returnAfterActivate = false;
		}
		ResetState();
	}

	public bool InheritsAppearanceFrom(EncounterCard a_card)
	{
		return TokenAppearanceOwner == a_card.TokenAppearanceOwner;
	}

	public bool InheritsShardAppearanceFrom(EncounterCard a_card)
	{
		return ShardAppearanceOwner == a_card.ShardAppearanceOwner;
	}

	public void ResetState()
	{
		m_activationCount = 0;
		m_revealed = false;
	}

	/// <summary>
	/// With no stored task types the answer is false.
	/// </summary>
	public bool HasActionTask<T>()
	{
		Type type = typeof(T);
		if (m_taskTypes != null)
		{
			// This matches when a stored task type is T itself, or a type derived from or implementing T.
			return m_taskTypes.Any((SerializableSystemType t) => type.IsAssignableFrom(t.SystemType));
		}
		return false;
	}

	private void Reveal()
	{
		m_revealed = true;
		UpdateRevealedAppearance();
	}

	public void UpdateRevealedAppearance()
	{
		if (OnUpdateRevealedAppearance != null)
		{
			OnUpdateRevealedAppearance(this);
		}
	}

	public override IEnumerable<IVoiceClip> VoiceClips
	{
		get
		{
			foreach (IVoiceClip voiceClip in base.VoiceClips)
			{
				yield return voiceClip;
			}
			// Base clips come first, then one wrapped container per companion clip entry in array
			// order, whatever its companion flags.
			if (m_companionVoiceClips != null)
			{
				CompanionVoiceClip[] companionVoiceClips = m_companionVoiceClips;
				foreach (CompanionVoiceClip clip in companionVoiceClips)
				{
					yield return new FenteraDataSerializer.VoiceClipContainer(clip.Clip);
				}
			}
		}
	}

	public override IEnumerable<IValidatable> Validatables
	{
		get
		{
			// Only the encounter prefab is listed, and only when it resolves.
			Encounter prefab = EncounterPrefab;
			if (prefab != null)
			{
				yield return prefab;
			}
		}
	}

	public override void Validate(UnityEngine.Object a_context, Action<UnityEngine.Object, string> a_failCallback = null)
	{
		base.Validate(a_context, a_failCallback);
		// A brimstone card without brimstone art reports through a_failCallback; with no callback
		// the failure goes unreported.
		if (Rarity == CardRarity.Brimstone && string.IsNullOrEmpty(BrimstoneCardArt))
		{
			string message = "EncounterCard set to brimstone and is missing brimstone card art";
			if (a_failCallback != null)
			{
				a_failCallback(this, message);
			}
		}
	}
}
