using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fentera;
using Fentera.Data;
using NodeCanvas.Framework;

public interface IMapLayoutDataSource
{
	MapLayoutData GetMapLayoutData(Dungeon a_dungeon);
	EncounterCard GetTransitionCardPrefab(Dungeon a_dungeon, MapLayoutData a_mapLayoutData);
}

public interface IEncounterSource
{
	IEnumerable<Card> GetCards();
}


public class Adventure : MonoBehaviour, IMapLayoutDataSource, IEncounterSource, ICardHolder
{
	public delegate void AdventureDelegate(Adventure a_adventure);
	public delegate void TrialDelegate(Adventure a_adventure, Trial a_trial);
	
	public enum SetupPhaseType
	{
		DeckBuild,
		Final,
		Tutorial
	}
	
	public class DungeonData
	{
		public class DealerCardData
		{
			public Trial Trial;
			public List<Card> CardPrefabs = new List<Card>();
		}
		
		public int OptionalDealerCardLimit;
		public List<MapLayoutSet> MapLayoutSets = new List<MapLayoutSet>();
		public List<DealerCardData> DealerCardPrefabs = new List<DealerCardData>();
		public List<DealerCardData> OptionalDealerCardPrefabs = new List<DealerCardData>();
		public EncounterCard EndEncounterCardPrefab;
		public EncounterCard ExitEncounterCardPrefab;
		public List<Card> FillerCards = new List<Card>();
		public List<StringLink> EndEncounterNames = new List<StringLink>();
		public List<StringLink> ExitEncounterNames = new List<StringLink>();
	}
	
	[SerializeField]
	[HideInInspector]
	[AssetBundleLinkAttribute(typeof(Encounter), "encounters", true)]
	private string m_setupEncounterPrefab;
    private Encounter.PrefabLoad m_setupEncounterLoad = new Encounter.PrefabLoad();
	
	[SerializeField]
	[AssetLinkType(typeof(EncounterCard))]
	private CardLink m_exitEncounterCardPrefab;
	
	[SerializeField]
	[AssetLinkType(typeof(EncounterCard))]
	private CardLink m_endEncounterCardPrefab;
	
	private SetupPhaseType m_setupPhase;
	private AdventureDeckBuilder.Data m_deckBuilderData;
	private DungeonData m_dungeonData;
	
	/// <summary>
	/// -1 means no adventure level has been reached yet.
	/// </summary>
	private int m_levelIndex = -1;
	private AdventureTrackingData m_trackingData = new AdventureTrackingData();
	
	public static TrialDelegate OnOptionalTrialProgressUpdated;
	public static AdventureDelegate OnAdventureComplete;
	public static AdventureDelegate OnAdventureEnd;
	
	/// <summary>
	/// These static lists outlive any single Adventure and are emptied only by StaticReset or the
	/// setup steps.
	/// </summary>
	public static List<Card> LastChosenCards = new List<Card>();
	public static List<Card> CardsToRecirculate = new List<Card>();
	public static List<Card> LastDealerCardInstances = new List<Card>();
	
	public IEnumerable<MapLayoutSet> AllMapLayoutSets { get { return m_dungeonData != null ? m_dungeonData.MapLayoutSets : new List<MapLayoutSet>(); } }
	public Encounter SetupEncounterPrefab { get { return Encounter.ResolveEncounterPrefab(m_setupEncounterPrefab, m_setupEncounterLoad, this); } }
	public int LevelIndex { get { return m_levelIndex; } }
    /// <summary>
    /// With 3 layout sets and LevelIndex 2 this gives 1, which marks the last level in
    /// GetTransitionCardPrefab.
    /// </summary>
    public int RemainingLevels { get { return m_dungeonData.MapLayoutSets.Count - LevelIndex; } }
	public SetupPhaseType SetupPhase { get { return m_setupPhase; } }
	public Trial Trial { get { return GetComponent<Trial>(); } }
	public AdventureTrackingData TrackingData { get { return m_trackingData; } }
	
	private bool CanProgress { get { return LevelIndex < m_dungeonData.MapLayoutSets.Count; } }
	
	private void Awake()
	{
		// Binds this component's BB fields to the Blackboard that the setup encounter is also
		// given.
		BBParameter.SetBBFields(this, GetComponent<Blackboard>());
	}
	
	public static void StaticReset()
	{
		LastChosenCards.Clear();
		CardsToRecirculate.Clear();
		LastDealerCardInstances.Clear();
	}
	
	public static bool CanCirculate(Card a_card)
	{
		// Non-equippable cards can always circulate. Equippable ones can only when neither
		// equipped nor reserved.
		IEquippableCard equippableCard = a_card as IEquippableCard;
		if (equippableCard == null)
			return true;
		
		if (!equippableCard.IsEquipped && !equippableCard.IsReserved)
			return true;
		
		return false;
	}
	
	public static bool CanUseTrialCard(TrialCard a_card)
	{
		CompanionCard companionCard = Player.Instance.CompanionCard;
		// A trial card is unusable when its CompanionType shares any bit with the current
		// companion's mask. Without a companion every trial card is usable.
		if (companionCard != null && (a_card.CompanionType & companionCard.CompanionTypeMask) != 0)
			return false;
		
		return true;
	}
	
	/// <summary>
	/// Cards are stored by instance id and prefabs by card id. Null dealer card instances are
	/// skipped.
	/// </summary>
	public AdventureData Save()
	{
		var data = new AdventureData();
		data.LevelIndex = LevelIndex;
		
		data.MapLayoutSets = new List<string>();
		if (m_dungeonData != null)
		{
			for (int i = 0; i < m_dungeonData.MapLayoutSets.Count; ++i)
				data.MapLayoutSets.Add(m_dungeonData.MapLayoutSets[i].Id);

			if (m_dungeonData.EndEncounterCardPrefab != null)
				data.EndEncounterCardPrefab = m_dungeonData.EndEncounterCardPrefab.CardData.Id;
			
			for (int i = 0; i < m_dungeonData.EndEncounterNames.Count; ++i)
			{
				StringLink nameEntry = m_dungeonData.EndEncounterNames[i];
				data.EndEncounterNameKeys.Add(nameEntry.Key);
			}

			if (m_dungeonData.ExitEncounterCardPrefab != null)
				data.ExitEncounterCardPrefab = m_dungeonData.ExitEncounterCardPrefab.CardData.Id;
			
			for (int i = 0; i < m_dungeonData.ExitEncounterNames.Count; ++i)
			{
				StringLink nameEntry = m_dungeonData.ExitEncounterNames[i];
				data.ExitEncounterNameKeys.Add(nameEntry.Key);
			}
		}
		else
		{
			data.EndEncounterCardPrefab = null;
			data.ExitEncounterCardPrefab = null;
		}
		
		for (int i = 0; i < LastChosenCards.Count; ++i)
		{
			Card card = LastChosenCards[i];
			data.LastChosenCards.Add(card.CardData.InstanceId);
		}
		
		for (int i = 0; i < CardsToRecirculate.Count; ++i)
		{
			Card card = CardsToRecirculate[i];
			data.CardsToRecirculate.Add(card.CardData.InstanceId);
		}
		
		data.TrackingData = new AdventureTrackingData(m_trackingData);
		
		for (int i = 0; i < LastDealerCardInstances.Count; ++i)
		{
			Card card = LastDealerCardInstances[i];
			if (card != null)
				data.LastDealerCardInstances.Add(card.CardData.InstanceId);
		}
		
		return data;
	}
	
	/// <summary>
	/// A null a_data leaves state unchanged and attaches no handlers. Handlers are attached here
	/// because Setup, which normally attaches them, is not rerun after a load. Filler and dealer
	/// card data are not restored.
	/// </summary>
	public void Load(AdventureData a_data)
	{
		if (a_data != null)
		{
			m_levelIndex = a_data.LevelIndex;
			
			m_dungeonData = new DungeonData();
			m_dungeonData.MapLayoutSets = new List<MapLayoutSet>();
			
			for (int i = 0; i < a_data.MapLayoutSets.Count; ++i)
			{
				var mapLayoutSet = AssetManager.Instance.MapLayoutSets.GetById(a_data.MapLayoutSets[i]);
				m_dungeonData.MapLayoutSets.Add(mapLayoutSet);
			}
			
			var cardLibrary = AssetManager.Instance.Cards;
			// A card that is not an EncounterCard resolves to null here.
			m_dungeonData.EndEncounterCardPrefab = cardLibrary.GetById(a_data.EndEncounterCardPrefab) as EncounterCard;
			for (int i = 0; i < a_data.EndEncounterNameKeys.Count; ++i)
			{
				string key = a_data.EndEncounterNameKeys[i];
				m_dungeonData.EndEncounterNames.Add(new StringLink(key));
			}

			m_dungeonData.ExitEncounterCardPrefab = cardLibrary.GetById(a_data.ExitEncounterCardPrefab) as EncounterCard;
			for (int i = 0; i < a_data.ExitEncounterNameKeys.Count; ++i)
			{
				string key = a_data.ExitEncounterNameKeys[i];
				m_dungeonData.ExitEncounterNames.Add(new StringLink(key));
			}
			
			for (int i = 0; i < a_data.LastChosenCards.Count; ++i)
			{
				string cardId = a_data.LastChosenCards[i];
				Card card = Card.GetCardInstanceByInstanceId(cardId);
				// Saved instance ids that no longer resolve to a card are dropped.
				if (card != null)
					LastChosenCards.Add(card);
			}
			
			for (int i = 0; i < a_data.CardsToRecirculate.Count; ++i)
			{
				string cardId = a_data.CardsToRecirculate[i];
				Card card = Card.GetCardInstanceByInstanceId(cardId);
				if (card != null)
					CardsToRecirculate.Add(card);
			}
			
			m_trackingData = new AdventureTrackingData(a_data.TrackingData);
			
			for (int i = 0; i < a_data.LastDealerCardInstances.Count; ++i)
			{
				string cardId = a_data.LastDealerCardInstances[i];
				Card card = Card.GetCardInstanceByInstanceId(cardId);
				if (card != null)
					LastDealerCardInstances.Add(card);
			}
			
			Challenge.Instance.Dungeon.OnEndLevel += OnDungeonEndLevel;
			
			Map.Instance.OnFillExitSlot += OnMapFillExitSlot;
		}
	}
	
	public void SetDeckBuilderData(AdventureDeckBuilder.Data a_data)
	{
		m_deckBuilderData = a_data;
	}
	
	public void SetDungeonData(DungeonData a_data)
	{
		string debugText = "Adventure Setting Dungeon Data";
		
		m_dungeonData = a_data;
		
		string layoutSetText = "MapLayoutSets:";
		for (int i = 0; i < m_dungeonData.MapLayoutSets.Count; ++i)
		{
			MapLayoutSet layoutSet = m_dungeonData.MapLayoutSets[i];
			layoutSetText += "\n" + layoutSet.name;
		}
		
		// The serialized links are used only when the supplied data has no prefab.
		if (m_dungeonData.EndEncounterCardPrefab == null)
		{
			var endEncounterCardPrefab = m_endEncounterCardPrefab.Resolve() as EncounterCard;
			m_dungeonData.EndEncounterCardPrefab = endEncounterCardPrefab;
		}
		
		if (m_dungeonData.ExitEncounterCardPrefab == null)
		{
			var exitEncounterCardPrefab = m_exitEncounterCardPrefab.Resolve() as EncounterCard;
			m_dungeonData.ExitEncounterCardPrefab = exitEncounterCardPrefab;
		}
		
		debugText += layoutSetText;
		Debug.Log(debugText);
	}
	
	public void Begin(AdventureCard a_card, System.Action a_callback)
	{
		Debug.Log("Beginning Adventure");
		StartCoroutine(Setup(a_card, a_callback));
	}

	private IEnumerator Setup(AdventureCard a_card, System.Action a_callback)
	{
		m_trackingData = new AdventureTrackingData();
		m_levelIndex = -1;
		
		var encounterDeck = DeckManager.Instance.EncounterDeck;
		// Each deck's AutoRefill is turned off while cards are recirculated and discarded, and
		// restored to its earlier value afterwards.
		bool encounterAutoRefill = encounterDeck.AutoRefill;
		encounterDeck.AutoRefill = false;
		
		var equipmentDeck = DeckManager.Instance.EquipmentDeck;
		bool equipmentAutoRefill = equipmentDeck.AutoRefill;
		equipmentDeck.AutoRefill = false;
		
		Map.Instance.OnFillExitSlot += OnMapFillExitSlot;
		
		var recirculateCards = new List<Card>();
		// This walks backwards so RemoveAt does not skip entries. Cards that still cannot
		// circulate stay queued for a later adventure.
		for (int i = CardsToRecirculate.Count - 1; i >= 0; --i)
		{
			Card card = CardsToRecirculate[i];
			if (CanCirculate(card))
			{
				recirculateCards.Add(card);
				CardsToRecirculate.RemoveAt(i);
			}
		}
		
		if (recirculateCards.Count > 0)
		{
			// Each recirculated card goes to the refill container of its own type's stockpile
			// deck. This deal is not awaited.
			var recirculateDealData = new CardBatchDeal.Data()
            {
                Cards = recirculateCards,
                GetContainer = (Card c) => { return DeckManager.Instance.GetStockpileDeck(c.CardType).RefillContainer; },
                MaxTotalDuration = 1.0f,
            };
            Card.Discard(recirculateDealData);
		}
		
		// Every last-chosen card is queued for recirculation, including ones still equipped or
		// reserved. Those are retried at the next Setup. Only cards that can circulate now are
		// discarded.
		var discardCards = new List<Card>();
		for (int i = 0; i < LastChosenCards.Count; ++i)
		{
			Card card = LastChosenCards[i];
			CardsToRecirculate.Add(card);
			
			if (CanCirculate(card))
				discardCards.Add(card);
		}
		
		for (int i = 0; i < LastDealerCardInstances.Count; ++i)
		{
			Card card = LastDealerCardInstances[i];

			if (CanCirculate(card))
				discardCards.Add(card);
		}

		if (discardCards.Count > 0)
		{
			var discardDealData = new CardBatchDeal.Data()
            {
                Cards = discardCards,
            };
			
			var discardDeal = Card.Discard(discardDealData);
            // The wait ensures the discard finishes before AutoRefill is restored and the setup
            // encounter starts.
            while (!discardDeal.Done)
                yield return null;
		}
		
		LastChosenCards.Clear();
		
		encounterDeck.AutoRefill = encounterAutoRefill;
		equipmentDeck.AutoRefill = equipmentAutoRefill;

		Trial.InitObjective();

		Encounter.StartPrefabLoad(m_setupEncounterPrefab, m_setupEncounterLoad);
		yield return StartCoroutine(Encounter.WaitForPrefabLoad(m_setupEncounterLoad));
		
        Encounter setupEncounterPrefab = SetupEncounterPrefab; 
		if (setupEncounterPrefab != null)
		{
			m_setupPhase = SetupPhaseType.DeckBuild;
			var setupEncounter = Instantiate(setupEncounterPrefab) as Encounter;
            setupEncounter.blackboard = GetComponent<Blackboard>();
			setupEncounter.StringLibrary.AddNestedLibrary(a_card.StringLibrary);
			
			CardTableManager.Instance.EncounterPanel.AttachEncounter(setupEncounter);
			// One setup encounter instance serves every setup phase. m_setupPhase is set before
			// each Begin or RunBehaviour so the encounter, sharing this blackboard, can tell the
			// phases apart.
			setupEncounter.Begin(a_card, () => { Setup_ChooseTrials(a_card, setupEncounter, a_callback); });
		}
		else
		{
			Setup_ChooseTrials(a_card, null, a_callback);
		}
	}
	
	private void Setup_ChooseTrials(AdventureCard a_card, Encounter a_setupEncounter, System.Action a_callback)
	{
		var companionCard = Player.Instance.CompanionCard;
		if (companionCard != null)
		{
			var trialDeck = DeckManager.Instance.TrialDeck;
			// Walks backwards because matching cards are removed and destroyed before the trial
			// picker is shown.
			for (int i = trialDeck.Cards.Count - 1; i >= 0; --i)
			{
				TrialCard trialCard = trialDeck.Cards[i] as TrialCard;
				if (trialCard != null && !CanUseTrialCard(trialCard))
				{
					trialDeck.RemoveCard(trialCard);
					Destroy(trialCard.gameObject);
				}
			}
		}
		
		if (a_setupEncounter != null)
			CardTableManager.Instance.EncounterPanel.DetachEncounter(a_setupEncounter);
		
		m_deckBuilderData.AdventureCard = a_card;
		UI3D.Instance.AdventureDeckBuilder.BuildTrials(m_deckBuilderData, () => { Setup_StartTrials(a_card, a_setupEncounter, a_callback); });
	}
	
	private void Setup_StartTrials(AdventureCard a_card, Encounter a_setupEncounter, System.Action a_callback)
	{
		Voice.Instance.PostTrigger(Voice.Trigger.AdventureStart, Player.Instance.TrialsData.AdventureCard);
		
		var sequence = new List<ISequencable>();
		
		var trialCards = Player.Instance.TrialsData.TrialCards;
		for (int i = 0; i < trialCards.Count; ++i)
		{
			var startEncounter = new TrialCard.StartEncounterSequencable(trialCards[i]);
			sequence.Add(startEncounter);
		}
		
		Sequence.Begin(sequence, () => { Setup_Tutorial(a_card, a_setupEncounter, a_callback); });
	}
	
	private void Setup_Tutorial(AdventureCard a_card, Encounter a_setupEncounter, System.Action a_callback)
	{
		m_setupPhase = SetupPhaseType.Tutorial;

		// The tutorial pass of the setup encounter runs only before any adventure has been
		// completed.
		if (a_setupEncounter != null && Challenge.Instance.AdventuresTrackingData.CompletedAdventures.Count == 0)
		{
			CardTableManager.Instance.EncounterPanel.AttachEncounter(a_setupEncounter);
			a_setupEncounter.Begin(a_card, () => { Setup_DeckBuild(a_card, a_setupEncounter, a_callback); });
		}
		else
		{
			Setup_DeckBuild(a_card, a_setupEncounter, a_callback);
		}
	}
	
	private void Setup_DeckBuild(AdventureCard a_card, Encounter a_setupEncounter, System.Action a_callback)
	{
		if (a_setupEncounter != null)
			CardTableManager.Instance.EncounterPanel.DetachEncounter(a_setupEncounter);
		
		UI3D.Instance.AdventureDeckBuilder.BuildEncountersAndEquipment(m_deckBuilderData, () => { Setup_PostDeckBuild_CardEvent(a_card, a_setupEncounter, a_callback); });
	}
	
	private void Setup_PostDeckBuild_CardEvent(AdventureCard a_card, Encounter a_setupEncounter, System.Action a_callback)
	{
		// The card event resolves before the simple event, the same order used in End.
		EventManager.Trigger<CardEventOnAdventurePostDeckBuild>(Agent.Make(this), (a) => { Setup_PostDeckBuild_SimpleEvent(a_card, a_setupEncounter, a_callback); });
	}

	private void Setup_PostDeckBuild_SimpleEvent(AdventureCard a_card, Encounter a_setupEncounter, System.Action a_callback)
	{
		EventManager.Trigger<SimpleEventOnAdventurePostDeckBuild>(Agent.Make(this), (a) => { Setup_FinalPhase(a_card, a_setupEncounter, a_callback); });
	}

	private void Setup_FinalPhase(AdventureCard a_card, Encounter a_setupEncounter, System.Action a_callback)
	{
		m_setupPhase = SetupPhaseType.Final;
		
		if (a_setupEncounter != null)
		{
			a_setupEncounter.RunBehaviour(a_card, () => { Setup_DealerCards(a_setupEncounter, a_callback); });
		}
		else
		{
			Setup_DealerCards(a_setupEncounter, a_callback);
		}
	}
	
	private void Setup_DealerCards(Encounter a_setupEncounter, System.Action a_callback)
	{
		var deckBuilder = UI3D.Instance.AdventureDeckBuilder;
		// DealMusic is pushed here and popped in Setup_FirstAdventureLevel.
		MusicManager.Instance.Push(deckBuilder.DealMusic, false);
		
		var fillerCards = new List<Card>();
		for (int i = 0; i < m_dungeonData.FillerCards.Count; ++i)
		{
			var card = m_dungeonData.FillerCards[i];
			fillerCards.Add(card);
			// Filler cards are queued for recirculation so the next adventure's Setup returns them
			// to their stockpiles.
			CardsToRecirculate.Add(card);
		}
		
		var dealData = new CardBatchDeal.Data()
        {
            Cards = fillerCards,
            GetContainer = new CardBatchDeal.GetContainerDelegate(DeckManager.Instance.GetDefaultContainer),
        };
        Card.Deal(dealData);
		
		var tamperer = CardTableManager.Instance.DeckTamperer;
		var tamperCards = new List<Card>();
		// This copies only the outer list. CreateDealerCards still removes prefabs from each
		// DealerCardData's own CardPrefabs, so within one DungeonData a prefab is dealt at most
		// once.
		var tamperDealerCards = new List<DungeonData.DealerCardData>(m_dungeonData.DealerCardPrefabs);
		for (int i = 0; i < tamperDealerCards.Count; ++i)
		{
			var dealerCardData = tamperDealerCards[i];
			foreach (var card in CreateDealerCards(dealerCardData, tamperer.DeckChangesDeck, dealerCardData.CardPrefabs.Count))
				tamperCards.Add(card);
		}
		
		var optionalTamperDealerCards = new List<DungeonData.DealerCardData>(m_dungeonData.OptionalDealerCardPrefabs);
		// Up to OptionalDealerCardLimit picks, each dealing one card from a randomly chosen
		// optional set. The same set can be picked again while it still has prefabs. A pick that
		// lands on an exhausted set yields nothing, removes that set and still uses up one pick.
		// For example, with limit 2, set A holding 1 prefab and set B holding none, picking A then
		// B deals one card.
		for (int o = 0; o < m_dungeonData.OptionalDealerCardLimit && optionalTamperDealerCards.Count > 0; ++o)
		{
			int optionalIndex = UnityEngine.Random.Range(0, optionalTamperDealerCards.Count);
			var optionalDealerCardData = optionalTamperDealerCards[optionalIndex];
			
			bool shouldRemove = true;
			foreach (var card in CreateDealerCards(optionalDealerCardData, tamperer.DeckChangesDeck, 1))
			{
				tamperCards.Add(card);
				shouldRemove = false;
			}
			
			if (shouldRemove)
				optionalTamperDealerCards.RemoveAt(optionalIndex);
		}
		
		var tamperData = new DeckTamperer.TamperData()
        {
            Cards = tamperCards,
            GetTargetContainer = new DeckTamperer.TamperData.ContainerDelegate(DeckManager.Instance.GetDefaultContainer),
        };

        tamperer.EnqueueTamperData(tamperData);
		StartCoroutine(tamperer.Tamper(true, DeckTamperer.TamperType.Default, () => { Setup_Dungeon(a_setupEncounter, a_callback); }));
	}
	
	/// <summary>
	/// This is a lazy iterator: prefabs are drawn without replacement and cards created only as the
	/// caller enumerates. It stops early when CardPrefabs runs out, so it can yield fewer than
	/// a_num cards.
	/// </summary>
	private IEnumerable<Card> CreateDealerCards(DungeonData.DealerCardData a_dealerCardData, CardContainer a_container, int a_num)
	{
		for (int i = 0; i < a_num && a_dealerCardData.CardPrefabs.Count > 0; ++i)
		{
			int cardIndex = UnityEngine.Random.Range(0, a_dealerCardData.CardPrefabs.Count);
			Card cardPrefab = a_dealerCardData.CardPrefabs[cardIndex];
			a_dealerCardData.CardPrefabs.RemoveAt(cardIndex);
			
			var dealerCard = a_dealerCardData.Trial.CreateDealerCard(cardPrefab, a_container);
			yield return dealerCard;
		}	
	}
	
	private void Setup_Dungeon(Encounter a_setupEncounter, System.Action a_callback)
	{
		var encounterDeck = DeckManager.Instance.EncounterDeck;
		encounterDeck.Sort();
		
		var trialCards = Player.Instance.TrialsData.TrialCards;
		for (int i = 0; i < trialCards.Count; ++i)
		{
			var trialCard = trialCards[i];
			for (int j = 0; j < trialCard.Trial.DealerCardInstances.Count; ++j)
			{
				var dealerCard = trialCard.Trial.DealerCardInstances[j];
				if (dealerCard != null)
				{
					// Only removed after the encounter deck has been sorted once above.
					var distribute = dealerCard.GetComponent<CardSortMethodEvenlyDistribute>();
					Destroy(distribute);
				}
			}
		}
		
		if (a_setupEncounter != null)
			Destroy(a_setupEncounter.gameObject);
		
		var dungeon = Challenge.Instance.Dungeon;
		// LevelIndex is still -1 here. Each OnEndLevel raise advances it, and GetMapLayoutData
		// indexes MapLayoutSets with it, so the handler is attached before EndLevel is called.
		dungeon.OnEndLevel += OnDungeonEndLevel;
		dungeon.EndLevel((Dungeon d, Dungeon.MapLayoutBuildData m) => { Setup_FirstAdventureLevel(d, m, a_callback); });
	}

	private void Setup_FirstAdventureLevel(Dungeon a_dungeon, Dungeon.MapLayoutBuildData a_mapLayoutBuildData, System.Action a_callback)
	{
		var deckManager = DeckManager.Instance;
		for (int i = 0; i < LastDealerCardInstances.Count; ++i)
		{
			var dealerCard = LastDealerCardInstances[i];
			if (dealerCard != null)
			{
				// Leftover dealer cards from the previous adventure are destroyed only if they sit
				// in their default container or discard deck. The list is cleared either way.
				if (dealerCard.Container == deckManager.GetDefaultContainer(dealerCard) || dealerCard.Container == deckManager.GetDiscardDeck(dealerCard))
				{
					dealerCard.Container.ReleaseCard(dealerCard);
					Destroy(dealerCard.gameObject);
				}
			}
		}
		
		LastDealerCardInstances.Clear();
		
		MusicManager.Instance.Pop(UI3D.Instance.AdventureDeckBuilder.DealMusic);
		// Without build data the callback runs directly, skipping Setup_Complete's music pop and
		// voice trigger.
		if (a_mapLayoutBuildData != null)
		{
			a_dungeon.NextLevel(a_mapLayoutBuildData, () => { Setup_Complete(a_callback); });
		}
		else
		{
			a_callback();
		}
	}

	private void Setup_Complete(System.Action a_callback)
	{
		MusicManager.Instance.Pop(UI3D.Instance.AdventureDeckBuilder.Music);
		Voice.Instance.PostTrigger(Voice.Trigger.AdventureReady);
		if (a_callback != null)
			a_callback.Invoke();
	}

	private void OnDungeonEndLevel(Dungeon a_dungeon, System.Action a_callback)
	{
		NextAdventureLevel(a_callback);
	}
	
	/// <summary>
	/// The index is advanced before the callback so the next layout lookup reads the new level.
	/// </summary>
	private void NextAdventureLevel(System.Action a_callback)
	{
		++m_levelIndex;
		
		a_callback();
	}
	
	/// <summary>
	/// Dealer card instances are collected here for the next adventure's Setup to discard. Optional
	/// trials get a progress handler, which is detached when their card is unequipped.
	/// </summary>
	public void End(System.Action a_callback)
	{
		Debug.Log("Ending Adventure");
		PlayerTrials.OnUnequip += OnTrialCardUnequipped;
		
		var sequence = new List<ISequencable>();
		
		var trialCards = Player.Instance.TrialsData.TrialCards;
		for (int i = 0; i < trialCards.Count; ++i)
		{
			var trialCard = trialCards[i];
			
			for (int j = 0; j < trialCard.Trial.DealerCardInstances.Count; ++j)
			{
				var dealerCard = trialCard.Trial.DealerCardInstances[j];
				if (dealerCard != null)
					LastDealerCardInstances.Add(dealerCard);
			}
			
			var resolveEncouner = new TrialCard.ResolveEncounterSequencable(trialCard);
			sequence.Add(resolveEncouner);
			
			if (trialCard is AdventureCard)
			{
				// The card-event sequencable is queued before the simple-event one.
				var agent = Agent.Make(trialCard);
				var simpleEventSequencable = new CardEventSequencable<CardEventOnAdventureResolved>(agent);
				var cardEventSequencable = new SimpleEventSequencable<SimpleEventOnAdventureResolved>(agent);
				
				sequence.Add(simpleEventSequencable);
				sequence.Add(cardEventSequencable);
			}
            else
            {
				trialCard.OnTrialProgressUpdated += OptionalTrialProgressUpdated;
            }
		}
		
		Sequence.Begin(sequence, () => { End_Resolved(a_callback); });
	}

	private void End_Resolved(System.Action a_callback)
	{
		PlayerTrials.OnUnequip -= OnTrialCardUnequipped;
		
		var challenge = Challenge.Instance;
		if (challenge != null)
		{
			challenge.Dungeon.OnEndLevel -= OnDungeonEndLevel;
		}
		
		var map = Map.Instance;
		if (map != null)
		{
			map.OnFillExitSlot -= OnMapFillExitSlot;
		}
		
		// When the run cannot continue, completion voice, delegates and end events are skipped and
		// only the callback runs.
		if (Player.Instance.CanContinueRun())
			End_CardEvent(a_callback);
		else
			End_Callback(a_callback);
	}

	private void End_CardEvent(System.Action a_callback)
	{
		// OnAdventureComplete and OnAdventureEnd fire even on failure. Only the voice line depends
		// on the status.
		if (Trial.Status != global::Trial.StatusType.Failure)
		{
			Voice.Instance.PostTrigger(Voice.Trigger.AdventureComplete);
		}
		
		if (OnAdventureComplete != null)
			OnAdventureComplete(this);
		
		if (OnAdventureEnd != null)
			OnAdventureEnd(this);
	
		EventManager.Trigger<CardEventOnAdventureEnd>(Agent.Make(this), (a) => { End_SimpleEvent(a_callback); });
	}

	private void End_SimpleEvent(System.Action a_callback)
	{
		EventManager.Trigger<SimpleEventOnAdventureEnd>(Agent.Make(this), (a) => { End_Callback(a_callback); });
	}

	private void End_Callback(System.Action a_callback)
	{
		if (a_callback != null)
			a_callback();
	}
	
	private void OptionalTrialProgressUpdated(TrialCard a_card) 
	{ 
		// This counts every progress update that reports Success.
		if (a_card.Trial.Status == global::Trial.StatusType.Success)
			++m_trackingData.CompletedOptionalTrialsCount;
		
		if (OnOptionalTrialProgressUpdated != null)
			OnOptionalTrialProgressUpdated(this, a_card.Trial);
	}

	private void OnTrialCardUnequipped(TrialCard a_card)
	{
		a_card.OnTrialProgressUpdated -= OptionalTrialProgressUpdated;
	}
	
	private void OnMapFillExitSlot(Card a_card)
	{
		var exitEncounterCardPrefab = m_dungeonData.ExitEncounterCardPrefab;
		var endEncounterCardPrefab = m_dungeonData.EndEncounterCardPrefab;
		
		// Matching is by CardData.Id. The exit prefab is checked first, so if both prefabs share
		// an id, exit names are used.
		if (exitEncounterCardPrefab != null && a_card.CardData.Id == exitEncounterCardPrefab.CardData.Id)
		{
			SetExitCardTitle(a_card, m_dungeonData.ExitEncounterNames);
		}
		else if (endEncounterCardPrefab != null && a_card.CardData.Id == endEncounterCardPrefab.CardData.Id)
		{
			SetExitCardTitle(a_card, m_dungeonData.EndEncounterNames);
		}
	}
	
	private void SetExitCardTitle(Card a_card, List<StringLink> a_titles)
	{
		// With no names, the card keeps its own title.
		if (a_titles != null && a_titles.Count > 0)
		{
			var index = UnityEngine.Random.Range(0, a_titles.Count);
			var title = a_titles[index];
			a_card.SetOverrideTitle(title);
		}
	}
	
	/// <summary>
	/// LevelIndex must be in [0, MapLayoutSets.Count) and the chosen set must have at least one
	/// entry, or the indexing throws. The entry within the set is picked at random.
	/// </summary>
	public MapLayoutData GetMapLayoutData(Dungeon a_dungeon)
	{
		var layoutSet = m_dungeonData.MapLayoutSets[LevelIndex];
		
		var entryIndex = UnityEngine.Random.Range(0, layoutSet.Entries.Count);
		var entry = layoutSet.Entries[entryIndex];
		
		Debug.Log("Adventure Building Level Using " + entry.Definition.name + " MapLayout");
		return entry.Definition.Data;
	}
	
	public EncounterCard GetTransitionCardPrefab(Dungeon a_dungeon, MapLayoutData a_mapLayoutData)
	{	
		// The last level, or the quick-adventure cheat, ends with the end card. Otherwise the
		// dungeon data's exit card is used, falling back to the dungeon's own exit selection.
		if (RemainingLevels == 1 || DebugMenu_Cheats.QuickAdventure)
		{
			return m_dungeonData.EndEncounterCardPrefab;
		}
		
		var exitEncounterCardPrefab = m_dungeonData.ExitEncounterCardPrefab;
		if (exitEncounterCardPrefab != null)
			return exitEncounterCardPrefab;
		
		return Dungeon.GetTransitionCardPrefab(a_dungeon.LevelExitCards, a_dungeon.LevelIndex, a_dungeon.LevelExitSelectionMode);
	}
	
	/// <summary>
	/// Yields the serialized end and exit prefabs, not those in the current dungeon data.
	/// </summary>
	public IEnumerable<Card> GetCards()
	{
		if (m_endEncounterCardPrefab != null)
		{
			var card = m_endEncounterCardPrefab.Resolve();
			if (card != null)
				yield return card;
		}
		
		if (m_exitEncounterCardPrefab != null)
		{
			var card = m_exitEncounterCardPrefab.Resolve();
			if (card != null)
				yield return card;
		}	
	}
}
