/*
 * Builds and runs the card map for each dungeon level as a single scene-wide instance. It creates
 * a grid layout of slots, deals cards into the empty ones in a fixed priority order, and moves the
 * player counter across them. Engaging a slot is a chain of callbacks that re-enters
 * EngageSlot_Action after each stage: pre-move spices, travel, post-move spices, encounter
 * activation and post-encounter events. The chain ends in Focus, which saves progress and hands
 * selection back to the player. LastSelectedSlot is shared state: it is the centre for grid
 * navigation and the origin for visibility distances, and it is stored with Save and restored by
 * Load as slot indices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Fentera;
using Action = System.Action;
using Fentera.Data;
using NodeCanvas.Framework;

public class Map : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null before the component wakes or
    /// after it is destroyed.
    /// </summary>
    private static Map m_instance;
    public static Map Instance { get { return m_instance; } }

    /// <summary>
    /// Searched in order by GetCounterForGender; the single m_playerCounterPrefab below is the
    /// fallback when no entry matches the player's gender.
    /// </summary>
    [SerializeField]
    private PlayerCounter.GenderCounterPrefab[] m_playerCounterPrefabs;
    [SerializeField]
    private PlayerCounter m_playerCounterPrefab;
    /// <summary>
    /// Its nodes are rebuilt from the layout's transform in RefreshPathfinderNodes; it serves
    /// visibility distances and FindActionablePath.
    /// </summary>
    [SerializeField]
    private SimplePathFinder m_pathfinder;

    /// <summary>
    /// CreateLayout copies this pose onto every new layout; m_playerCounterStartPos is where a new
    /// counter spawns and where ReturnPlayerCounter sends it back.
    /// </summary>
    [SerializeField]
    private Transform m_layoutLocation;
    [SerializeField]
    private Transform m_playerCounterStartPos;

    [SerializeField]
    private MapLayoutSlot m_mapLayoutSlotPrefab;

    [SerializeField]
    private StringLink m_mapButtonText;
    [SerializeField]
    private StringLink m_mapButtonBackText;
    [SerializeField]
    private StringLink m_campfireText;

    [SerializeField]
    private MapDiscard m_mapDiscard;

    /// <summary>
    /// A value of -1 turns off the range check, because IsSlotInVisbilityRange then compares -1
    /// &lt;= -1. With a range of 2, a slot three path steps from LastSelectedSlot is hidden. Reset
    /// puts it back to -1; Save and Load carry it.
    /// </summary>
    [SerializeField]
    private int m_visibilityRange = -1; //set to -1 for all visible

    private MapLayout m_mapLayout;
    /// <summary>
    /// The slot the player last engaged. The LastSelectedSlot getter falls back to the layout entry
    /// when this is null.
    /// </summary>
    private MapLayoutSlot m_lastSelectedSlot;

    /// <summary>
    /// EngageSlot_Action only overwrites this when the engaged slot differs from the one it
    /// compares against, so re-engaging the same slot keeps the earlier previous slot.
    /// </summary>
    private MapLayoutSlot m_previousSlot;

    /// <summary>
    /// The target of the engagement in progress; UpdateMovingToSlot retargets it when spices move
    /// the counter somewhere else.
    /// </summary>
    private MapLayoutSlot m_movingToSlot;
    private UISelectableGroup m_selectableGroup;

    private PlayerCounter m_playerCounter;

    /// <summary>
    /// Cleared at the start of CreateNextMapLayout; it is set to true only through the Complete
    /// setter.
    /// </summary>
    private bool m_complete;

    /// <summary>
    /// Both lists are cleared at the start of EngageSlot and OpenCampfire. Within one engagement
    /// chain they stop the same encounter card or spice from triggering twice as EngageSlot_Action
    /// re-enters.
    /// </summary>
    private List<EncounterCard> m_engagedEncounterCards = new List<EncounterCard>();
    private List<Spice> m_engagedSpices = new List<Spice>();

    /// <summary>
    /// Holds the slot whose encounter card is running and is cleared when that card completes.
    /// FillLayout also points it at Entry on every level after the first.
    /// </summary>
    private MapLayoutSlot m_activeEncounterSlot;

    private bool m_anecdotePlayed;

    public MapLayout MapLayout
    {
        get { return m_mapLayout; }
    }

    public UISelectableGroup SelectableGroup { get { return m_selectableGroup; } }
    public PlayerCounter PlayerCounter { get { return m_playerCounter; } }

    public bool Complete { get { return m_complete; } set { m_complete = value; } }

    public MapLayoutSlot MapLayoutSlotPrefab { get { return m_mapLayoutSlotPrefab; } }

    public MapLayoutSlot PreviousSlot { get { return m_previousSlot; } set { m_previousSlot = value; } }
    public MapLayoutSlot MovingToSlot { get { return m_movingToSlot; } }

    public bool AnecdotePlayed { get { return m_anecdotePlayed; } set { m_anecdotePlayed = value; } }
    public MapLayoutSlot ActiveEncounterSlot { get { return m_activeEncounterSlot; } }

    public SimplePathFinder PathFinder { get { return m_pathfinder; } }

    /// <summary>
    /// Because of the fallback, setting null (as CreateLayout and Reset do) makes navigation centre
    /// on the layout's Entry; the getter returns null only when no layout exists.
    /// </summary>
    public MapLayoutSlot LastSelectedSlot
    {
        get 
        { 
            if (m_lastSelectedSlot != null)
                return m_lastSelectedSlot;
            if (MapLayout != null)
                return MapLayout.Entry;
            return null;
        }
        // Every assignment rebuilds the grid navigation around the new slot, so it needs
        // m_selectableGroup from Awake.
        set
        {
            m_lastSelectedSlot = value;
            RefreshSelectables();
        }
    }

    /// <summary>
    /// Invoked with the exit card in GetExitFillData after it is marked, before that card is queued
    /// for dealing.
    /// </summary>
    public Card.CardDelegate OnFillExitSlot;

    /// <summary>
    /// Needs a UISelectableGroup on the same GameObject; OnFocus is hooked to drive nav bar buttons
    /// and highlights.
    /// </summary>
    void Awake()
    {
        m_instance = this;
        m_selectableGroup = GetComponent<UISelectableGroup>();
        m_selectableGroup.OnFocus += OnFocus;
    }

    void OnDestroy()
    {
        m_instance = null;
    }

    /// <summary>
    /// Slot references are stored as indices through MapLayout.GetSlotIndex. The current, previous
    /// and exit indices are written only when the slot exists; otherwise MapData keeps whatever
    /// default it was constructed with. Needs a player counter and a layout.
    /// </summary>
    public MapData Save()
    {
        MapData data = new MapData();
        data.MapDeck = DeckManager.Instance.MapDeck.Save();
        data.LevelMoveCounter = PlayerCounter.LevelMoveCounter;
        data.DungeonMoveCounter = PlayerCounter.DungeonMoveCounter;
        data.FalseSteps = PlayerCounter.FalseSteps;
        data.FalseStepCounter = PlayerCounter.FalseStepCounter;
        if (PlayerCounter.CurrentSlot != null)
        {
            data.CurrentSlotIndex = MapLayout.GetSlotIndex(MapLayout, PlayerCounter.CurrentSlot);
        }

        if (PreviousSlot != null)
            data.PreviousSlotIndex = MapLayout.GetSlotIndex(MapLayout, PreviousSlot);

        if (MapLayout.ExitSlot != null)
            data.ExitSlotIndex = MapLayout.GetSlotIndex(MapLayout, MapLayout.ExitSlot);

        data.AnecdotePlayed = AnecdotePlayed;

        data.VisibilityRange = m_visibilityRange;
        
        return data;
    }

    /// <summary>
    /// The steps run in order: restore the map deck, spawn a counter, build the saved layout with
    /// its cards, then resolve the saved indices and place the counter on the current slot.
    /// PreviousSlotIndex -1 means no previous slot; the current and exit indices are always looked
    /// up.
    /// </summary>
    public void Load(MapData a_data)
    {
        DeckManager.Instance.MapDeck.Load(a_data.MapDeck);

        CreatePlayerCounter();

        CreateLayout(a_data, Challenge.Instance.Dungeon.CurrentLevel.MapLayoutData, true);

        MapLayoutSlot currentSlot = MapLayout.GetSlot(MapLayout, a_data.CurrentSlotIndex);
        MapLayoutSlot previousSlot = a_data.PreviousSlotIndex != -1 ? MapLayout.GetSlot(MapLayout, a_data.PreviousSlotIndex) : null;
        MapLayoutSlot exitSlot = MapLayout.GetSlot(MapLayout, a_data.ExitSlotIndex);

        PlayerCounter.transform.position = currentSlot.transform.position;
        PlayerCounter.Load(a_data, currentSlot, previousSlot);

        PreviousSlot = previousSlot;
        // Assigning here rebuilds navigation around the restored current slot instead of the Entry
        // fallback that CreateLayout left.
        LastSelectedSlot = currentSlot;
        MapLayout.ExitSlot = exitSlot;

        AnecdotePlayed = a_data.AnecdotePlayed;
        m_visibilityRange = a_data.VisibilityRange;
    }

    /// <summary>
    /// The first prefab entry whose Gender matches wins.
    /// </summary>
    PlayerCounter GetCounterForGender(PlayerGender a_gender)
    {
        for (int i = 0; i < m_playerCounterPrefabs.Length; i++)
        {
            if (m_playerCounterPrefabs[i].Gender == a_gender)
                return m_playerCounterPrefabs[i].Counter;
        }

        return m_playerCounterPrefab;
    }

    /// <summary>
    /// Subscribing OnPlayerCounterMoved makes every finished counter move trigger a visibility
    /// refresh before the counter's own callback runs.
    /// </summary>
    public void CreatePlayerCounter()
    {
        PlayerCounter prefab = GetCounterForGender(Player.Instance.Customisation.Gender);
        PlayerCounter counter = Instantiate(prefab);
        counter.transform.parent = transform;
        counter.transform.position = m_playerCounterStartPos.position;
        counter.transform.rotation = m_playerCounterStartPos.rotation;

        counter.OnMoveComplete += OnPlayerCounterMoved;

        m_playerCounter = counter;
    }

    /// <summary>
    /// Swaps the counter only when the player's gender no longer matches it. Clone fills the new
    /// instance from the old one. The move handler is moved to the new counter and removed from the
    /// old before the old object is destroyed.
    /// </summary>
    public void RefreshPlayerCounter()
    {
        if (PlayerCounter.Gender != Player.Instance.Customisation.Gender)
        {
            PlayerCounter prefab = GetCounterForGender(Player.Instance.Customisation.Gender);
            PlayerCounter counter = Instantiate(prefab);
            PlayerCounter.Clone(ref counter);

            PlayerCounter.OnMoveComplete -= OnPlayerCounterMoved;
            Destroy(PlayerCounter.gameObject);

            m_playerCounter = counter;

            PlayerCounter.OnMoveComplete += OnPlayerCounterMoved;
        }
    }

    /// <summary>
    /// Clearing LastSelectedSlot also rebuilds navigation, centred on Entry when a layout is
    /// present. An existing counter is kept (or swapped for gender) and told the dungeon reset;
    /// otherwise a new one is spawned.
    /// </summary>
    public void Reset()
    {
        m_activeEncounterSlot = null;
        LastSelectedSlot = null;
        m_anecdotePlayed = false;
        m_visibilityRange = -1;

        if (PlayerCounter != null)
        {
            RefreshPlayerCounter();
            PlayerCounter.OnDungeonReset();
        }
        else
        {
            CreatePlayerCounter();
        }
    }

    /// <summary>
    /// Coroutine for a new level. It builds an empty layout, walks the counter to the entry except
    /// on level 0, deals cards, then starts the level's voice lines. With a_quick set, no voice
    /// triggers are posted and the counter move and dealing are not waited on.
    /// </summary>
    public IEnumerator CreateNextMapLayout(Dungeon a_dungeon, bool a_quick, Action a_callback = null)
    {
        m_complete = false;

        CreateLayout(null, a_dungeon.CurrentLevel.MapLayoutData, false);

        bool firstLevel = a_dungeon.LevelIndex == 0;
        if (!firstLevel)
        {
            yield return StartCoroutine(EnterPlayer(a_quick));
        }

        yield return StartCoroutine(FillLayout(a_dungeon, m_mapLayout, a_quick));

        // Map and voice begins.
        Voice voice = Voice.Instance;
        voice.OnNewLevel();
        if (!a_quick)
        {
            // The wall-layout line only plays in scored challenges whose layout has walls, and it
            // is posted before the generic new-map line.
            if ((Challenge.Instance.IsScored) && m_mapLayout.HasWalls())
                voice.PostTrigger(Voice.Trigger.WallLayout);
            voice.PostTrigger(Voice.Trigger.NewMap);
        }

        // Clear encounter history / manifest here in case history side-effects happen while filling the map.
        Encounter.LevelEncounterHistory.Clear();

        if (a_callback != null)
            a_callback();
    }

    /// <summary>
    /// Wraps EnterPlayer so outside callers can start it as a coroutine.
    /// </summary>
    public IEnumerator MovePlayerToStart(bool a_quick)
    {
        yield return StartCoroutine(EnterPlayer(a_quick));
    }
    
    /// <summary>
    /// Creates a fresh MapLayout object under this transform at m_layoutLocation and loads it from
    /// layout data plus optional saved data. It replaces the m_mapLayout reference; the previous
    /// layout is destroyed only in DiscardMapLayout_Destroy. Then it resets selection and rebuilds
    /// pathfinder nodes and navigation for the new slots.
    /// </summary>
    public void CreateLayout(MapData a_mapData, MapLayoutData a_mapLayoutData, bool a_instantiateCards)
    {
        GameObject mapLayoutObject = new GameObject("MapLayout");
        MapLayout mapLayout = mapLayoutObject.AddComponent<MapLayout>();

        mapLayout.transform.parent = transform;
        mapLayout.transform.localScale = Vector3.one;
        mapLayout.transform.position = m_layoutLocation.position;
        mapLayout.transform.rotation = m_layoutLocation.rotation;

        m_mapLayout = mapLayout;

        mapLayout.Load(a_mapLayoutData, a_mapData, a_instantiateCards);

        LastSelectedSlot = null;

        RefreshPathfinderNodes();
    }

    /// <summary>
    /// Collects the slots that are still empty and removes Entry from them, then picks the exit
    /// slot. It gathers fill data in priority order: prefilled cards, per-level deck cards, the
    /// entrance card, the exit card, and finally encounter-deck cards for whatever is left. Each
    /// step removes the slots it uses from remainingSlots, so later steps never fill them twice.
    /// For example, 10 slots with 2 already dealt leave 8, the entry leaves 7, and an exit leaves
    /// 6.
    /// </summary>
    public IEnumerator FillLayout(Dungeon a_dungeon, MapLayout a_mapLayout, bool a_quick)
    {
        List<MapLayoutSlot> remainingSlots = new List<MapLayoutSlot>();
        for (int i = a_mapLayout.Slots.Count - 1; i >= 0; i--)
        {
            MapLayoutSlot slot = a_mapLayout.Slots[i];
            if (slot.Cards.Count == 0)
                remainingSlots.Add(slot);
        }

        MapLayoutSlot activeSlot = a_mapLayout.Entry;
        remainingSlots.RemoveRef(activeSlot);

        // An entry that allows the Transition category doubles as the exit, and then no separate
        // exit card is dealt.
        if ((activeSlot.AllowedCategories & MapLayoutSlot.Category.Transition) != 0)
        {
            a_mapLayout.ExitSlot = activeSlot;
        }
        else if (a_dungeon.CurrentLevel.ExitCardPrefab != null)
        {
            // potentialExits is a deferred query over remainingSlots. It is evaluated by Any,
            // Count and ElementAt before RemoveRef changes the list. Random.Range with int bounds
            // excludes the upper bound, so 3 candidates give an index from 0 to 2.
            var potentialExits = remainingSlots.Where(s => ((s.AllowedCategories & MapLayoutSlot.Category.Transition) != 0));
            if(potentialExits.Any())
            {
                int exitIndex = UnityEngine.Random.Range(0, potentialExits.Count());
                a_mapLayout.ExitSlot = potentialExits.ElementAt(exitIndex);
                remainingSlots.RemoveRef(a_mapLayout.ExitSlot);
            }
        }

        if (!a_quick)
        {
            CardTable.Instance.Prop.TriggerEffect("fill_map_start");
        }

        List<FillData> fillData = new List<FillData>();

        GetPrefillData(fillData, remainingSlots, a_dungeon.MarkPrefillMapCards);
        GetDungeonLevelCardsFillData(fillData, remainingSlots, a_dungeon);

        // The entrance card is dealt only on the first level, and only when the entry slot has no
        // cards yet.
        if (a_dungeon.LevelIndex == 0 && (activeSlot.Cards.Count == 0))
        {
            GetEntryFillData(fillData, activeSlot, a_dungeon.EntranceCardPrefab);
        }

        // This skips the case where the entry is the exit, and levels without an exit card prefab.
        if ((a_mapLayout.ExitSlot != null) && (a_mapLayout.ExitSlot != activeSlot) && (a_dungeon.CurrentLevel.ExitCardPrefab != null))
        {
            GetExitFillData(fillData, a_mapLayout.ExitSlot, a_dungeon.CurrentLevel.ExitCardPrefab);
        }

        GetEncounterFillData(fillData, remainingSlots, a_dungeon);

        yield return StartCoroutine(ApplyFillData(fillData, a_quick));

        if (!a_quick)
        {
            CardTable.Instance.Prop.TriggerEffect("fill_map_stop");
        }

        // On later levels the counter arrives on Entry, so Entry is recorded as the active
        // encounter slot.
        if (a_dungeon.LevelIndex > 0)
            m_activeEncounterSlot = MapLayout.Entry;

        UpdateSlots();
    }

    /// <summary>
    /// Starts one deal per FillData entry, hiding out-of-range slots first. In quick mode interval
    /// and duration are zero and nothing is awaited. Otherwise it waits on the deals in list order
    /// until each one reports Done.
    /// </summary>
    IEnumerator ApplyFillData(IEnumerable<FillData> a_fillData, bool a_quick)
    {
        List<CardBatchDeal> slotDeals = new List<CardBatchDeal>();

        foreach (FillData fillData in a_fillData)
        {
            CardBatchDeal slotDeal = null;

            if (!IsSlotInVisbilityRange(fillData.Slot))
                MapLayout.HideSlot(fillData.Slot);

            CardBatchDeal.Data dealData = new CardBatchDeal.Data
            {
                Cards = fillData.Cards,
                ToContainer = fillData.Slot,
            };

            if (a_quick)
            {
                dealData.Interval = 0f;
                dealData.Duration = 0f;
            }

            slotDeal = Card.Deal(dealData);

            slotDeals.Add(slotDeal);
        }

        if (!a_quick)
        {
            CardBatchDeal deal = null;
            for (int i = 0; i < slotDeals.Count; i++)
            {
                deal = slotDeals[i];
                while (deal != null && !deal.Done)
                    yield return null;
            }
        }
    }

    /// <summary>
    /// Pairs one target slot with the cards to deal into it.
    /// </summary>
    class FillData
    {
        public MapLayoutSlot Slot;
        public List<Card> Cards = new List<Card>();

        public FillData(MapLayoutSlot a_slot)
        {
            Slot = a_slot;
        }
    }

    /// <summary>
    /// Walks the list backwards so that RemoveAt(i) cannot shift entries not yet visited. Entries
    /// with an empty Id are skipped. A slot is consumed only when at least one card was created;
    /// otherwise it stays free for later fill steps. Each card gets a new Guid instance id, is
    /// darkened when already complete, and is marked only if requested.
    /// </summary>
    void GetPrefillData(List<FillData> a_fillData, List<MapLayoutSlot> a_remainingSlots, bool a_markCards)
    {

        for (int i = a_remainingSlots.Count - 1; i >= 0; i--)
        {
            MapLayoutSlot slot = a_remainingSlots[i];

            if (slot.PrefillData != null)
            {
                FillData data = new FillData(slot);

                foreach (CardData cardData in slot.PrefillData.CardData)
                {
                    if (!string.IsNullOrEmpty(cardData.Id))
                    {
                        EncounterCard card = Card.Create(cardData, DeckManager.Instance.EncounterDeck, true) as EncounterCard;
                        card.CardData.InstanceId = Guid.NewGuid().ToString();
                        card.CardData.InstantiatedOnDemand = true;
                        card.Darken(card.Complete);
                        if (a_markCards)
                            card.SetMark(CardManager.Instance.DealerCardMark);
                        data.Cards.Add(card);
                    }
                }

                if (data.Cards.Count > 0)
                {
                    a_remainingSlots.RemoveAt(i);
                    a_fillData.Add(data);
                }
            }
        }
    }

    /// <summary>
    /// Creates a fresh entrance card, marks it with the dealer mark, and queues it for the entry
    /// slot.
    /// </summary>
    void GetEntryFillData(List<FillData> a_fillData, MapLayoutSlot a_slot, EncounterCard a_entryCardPrefab)
    {
        EncounterCard card = Card.Create(a_entryCardPrefab, DeckManager.Instance.EncounterDeck, true) as EncounterCard;
        card.CardData.InstantiatedOnDemand = true;

        card.SetMark(CardManager.Instance.DealerCardMark);

        FillData data = new FillData(a_slot);
        data.Cards.Add(card);
        a_fillData.Add(data);
    }

    /// <summary>
    /// Reuses the first encounter-deck card with the same Id as the prefab and creates one only
    /// when none exists. Either way the card is flagged as an advancement card and dealer-marked
    /// before OnFillExitSlot sees it.
    /// </summary>
    void GetExitFillData(List<FillData> a_fillData, MapLayoutSlot a_slot, EncounterCard a_exitCardPrefab)
    {
        // first try use existing card rather than create a new one.
        EncounterCard card = DeckManager.Instance.EncounterDeck.Cards.FirstOrDefault((c) => { return c.CardData.Id == a_exitCardPrefab.CardData.Id; } ) as EncounterCard;
        if (card == null)
        {
            card = Card.Create(a_exitCardPrefab, DeckManager.Instance.EncounterDeck, true) as EncounterCard;
            card.CardData.InstantiatedOnDemand = true;
        }

        card.IsAdvancementCard = true;

        card.SetMark(CardManager.Instance.DealerCardMark);

        if (OnFillExitSlot != null)
            OnFillExitSlot(card);

        FillData data = new FillData(a_slot);
        data.Cards.Add(card);
        a_fillData.Add(data);
    }

    /// <summary>
    /// Only decks whose LevelIndex equals the current level contribute. Each card goes to a random
    /// remaining slot, and placement stops when slots run out. For example, 3 cards and 2 free
    /// slots leave the third card unplaced.
    /// </summary>
    void GetDungeonLevelCardsFillData(List<FillData> a_fillData, List<MapLayoutSlot> a_remainingSlots, Dungeon a_dungeon)
    {
        if (a_dungeon.LevelDecksConfig != null)
        {
            for (int i = 0; i < a_dungeon.LevelDecksConfig.Decks.Count; i++)
            {
                DungeonLevelDeck levelDeck = a_dungeon.LevelDecksConfig.Decks[i];
                if (levelDeck.LevelIndex == a_dungeon.LevelIndex)
                {
                    List<Card> cards = levelDeck.GetCards().ToList();
                    for (int c = 0; a_remainingSlots.Count > 0 && c < cards.Count; c++)
                    {
                        int slotIndex = UnityEngine.Random.Range(0, a_remainingSlots.Count);

                        FillData data = new FillData(a_remainingSlots[slotIndex]);
                        Card cardInstance = Card.Create(cards[c], DeckManager.Instance.EncounterDeck, false);
                        cardInstance.SetMark(CardManager.Instance.DealerCardMark);
                        data.Cards.Add(cardInstance);

                        a_remainingSlots.RemoveAt(slotIndex);
                        a_fillData.Add(data);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Seeds usedCards with every card already queued by the earlier steps, so the deck cannot hand
    /// them out again. It then walks the remaining slots from the end and asks the encounter deck
    /// for a card that passes CanUseEncounterCard for each one. A slot for which no card qualifies
    /// stays in the list and is left empty.
    /// </summary>
    void GetEncounterFillData(List<FillData> a_fillData, List<MapLayoutSlot> a_remainingSlots, Dungeon a_dungeon)
    {
        List<Card> usedCards = new List<Card>();
        for (int i = 0; i < a_fillData.Count; i++)
        {
            FillData data = a_fillData[i];
            for (int j = 0; j < data.Cards.Count; j++)
            {
                Card card = data.Cards[j];
                usedCards.Add(card);
            }
        }

        for (int r = a_remainingSlots.Count - 1; r >= 0; r--)
        {
            MapLayoutSlot slot = a_remainingSlots[r];

            EncounterCard card = CardContainer.GetCard(DeckManager.Instance.EncounterDeck, (c) => CanUseEncounterCard(c, usedCards, slot, a_dungeon), true, true, false).Card as EncounterCard;
            if (card != null)
            {
                Debug.Log(string.Format("Card {0} Slot {1}", DeckManager.Instance.EncounterDeck.Cards.IndexOf(card), MapLayout.GetSlotIndex(this.MapLayout, slot)));

                usedCards.Add(card);
                // ResetState is applied only to the reused deck card taken here; cards from the
                // earlier fill steps are not reset here.
                card.ResetState();

                a_remainingSlots.RemoveAt(r);

                FillData data = new FillData(slot);
                data.Cards.Add(card);
                a_fillData.Add(data);
            }
        }
    }

    /// <summary>
    /// Rejects a card that is not an EncounterCard or is already used, compared by reference. It
    /// rejects a marked card for a slot that allows the Unmarked category. When the dungeon forbids
    /// reuse, it rejects a dealer-marked card currently in a discard container.
    /// </summary>
    bool CanUseEncounterCard(Card a_card, List<Card> a_usedCards, MapLayoutSlot a_slot, Dungeon a_dungeon)
    {
        EncounterCard encounterCard = a_card as EncounterCard;
        if (encounterCard == null)
            return false;

        if (a_usedCards.ContainsRef(encounterCard))
            return false;

        bool unmarkedCardsAllowed = ((a_slot.AllowedCategories & MapLayoutSlot.Category.Unmarked) != 0);
        if (unmarkedCardsAllowed && encounterCard.Mark != null)
            return false;

        if (a_dungeon.DontReuseDealerMarkedCards &&
            (encounterCard.Mark != null) &&
            DeckManager.Instance.IsDiscardContainer(encounterCard.Container))
            return false;

        return true;
    }

    /// <summary>
    /// Rebuilds navigation from scratch. All slots rejoin the group and all explicit links are
    /// wiped. Links are then set only for the selected slot and its four grid neighbours. The
    /// centre links to each neighbour, and each neighbour links to the other neighbours but not
    /// back to the centre. For centre (2,2): left (1,2), right (3,2), top (2,1), bottom (2,3), and
    /// the left slot gets right, up and down but no left.
    /// </summary>
    public void RefreshSelectables()
    {
        m_selectableGroup.Clear(false);

        if (LastSelectedSlot != null)
        {
            MapLayoutSlot leftSlot = MapLayout.GetSlot(LastSelectedSlot.GridPosition - Vector2.right);
            MapLayoutSlot rightSlot = MapLayout.GetSlot(LastSelectedSlot.GridPosition + Vector2.right);
            MapLayoutSlot topSlot = MapLayout.GetSlot(LastSelectedSlot.GridPosition - Vector2.up);
            MapLayoutSlot bottomSlot = MapLayout.GetSlot(LastSelectedSlot.GridPosition + Vector2.up);

            foreach (MapLayoutSlot slot in MapLayout.Slots)
            {
                m_selectableGroup.Add(slot.Selectable);

                // Removing before adding keeps repeated refreshes from stacking duplicate hover
                // handlers.
                slot.Selectable.OnHoverEvent -= OnSlotHovered;
                slot.Selectable.OnHoverEvent += OnSlotHovered;

                slot.Selectable.SelectAction = OnSlotSelected;

                slot.Selectable.selectOnLeft = null;
                slot.Selectable.selectOnRight = null;
                slot.Selectable.selectOnUp = null;
                slot.Selectable.selectOnDown = null;

                if (slot == LastSelectedSlot)
                {
                    if (leftSlot != null)
                        slot.Selectable.selectOnLeft = leftSlot.Selectable;
                    if (rightSlot != null)
                        slot.Selectable.selectOnRight = rightSlot.Selectable;
                    if (topSlot != null)
                        slot.Selectable.selectOnUp = topSlot.Selectable;
                    if (bottomSlot != null)
                        slot.Selectable.selectOnDown = bottomSlot.Selectable;
                }
                else if (slot == leftSlot)
                {
                    if (rightSlot != null)
                        slot.Selectable.selectOnRight = rightSlot.Selectable;
                    if (topSlot != null)
                        slot.Selectable.selectOnUp = topSlot.Selectable;
                    if (bottomSlot != null)
                        slot.Selectable.selectOnDown = bottomSlot.Selectable;
                }
                else if (slot == rightSlot)
                {
                    if (leftSlot != null)
                        slot.Selectable.selectOnLeft = leftSlot.Selectable;
                    if (topSlot != null)
                        slot.Selectable.selectOnUp = topSlot.Selectable;
                    if (bottomSlot != null)
                        slot.Selectable.selectOnDown = bottomSlot.Selectable;
                }
                else if (slot == topSlot)
                {
                    if (leftSlot != null)
                        slot.Selectable.selectOnLeft = leftSlot.Selectable;
                    if (rightSlot != null)
                        slot.Selectable.selectOnRight = rightSlot.Selectable;
                    if (bottomSlot != null)
                        slot.Selectable.selectOnDown = bottomSlot.Selectable;
                }
                else if (slot == bottomSlot)
                {
                    if (leftSlot != null)
                        slot.Selectable.selectOnLeft = leftSlot.Selectable;
                    if (rightSlot != null)
                        slot.Selectable.selectOnRight = rightSlot.Selectable;
                    if (topSlot != null)
                        slot.Selectable.selectOnUp = topSlot.Selectable;
                }
            }
        }
    }

    /// <summary>
    /// Sends the counter to Entry; in quick mode the move is not waited on.
    /// </summary>
    IEnumerator EnterPlayer(bool a_quick)
    {
        PlayerCounter.MoveTo(MapLayout.Entry, false);
        if (!a_quick)
        {
            yield return StartCoroutine(PlayerCounter.WaitForMove());
        }
    }

    /// <summary>
    /// Entry point for a player-chosen slot; clearing the engaged lists lets a new chain trigger
    /// cards and spices again.
    /// </summary>
    public void EngageSlot(MapLayoutSlot a_slot)
    {
        m_engagedEncounterCards.Clear();

        m_engagedSpices.Clear();

        EngageSlot_Action(a_slot, null);
    }

    /// <summary>
    /// Every stage of an engagement re-enters here through OnEngageComplete until a stage finds
    /// nothing more to do. Pre-move spices run first. If there are none, the previous and selected
    /// slots are updated. The counter travels if it is not on the slot; otherwise post-move spices
    /// run, and if there are none the encounter card is tried.
    /// </summary>
    void EngageSlot_Action(MapLayoutSlot a_slot, MapLayoutSlot a_lastActiveEncounterSlot)
    {
        m_movingToSlot = a_slot;

        MapLayoutSlot fromSlot = PlayerCounter.CurrentSlot;

        List<Spice> spices = a_slot.GetSpices(Spice.ActivationTriggerType.PreMove, m_engagedSpices);
        if (spices.Count > 0)
        {
            EngageSlot_ApplySpices(a_slot, fromSlot, a_lastActiveEncounterSlot, spices, m_engagedSpices);
        }
        else
        {
            // A different last active encounter slot takes precedence as the previous slot;
            // otherwise the outgoing selected slot is used when the target differs from it.
            if(a_lastActiveEncounterSlot != null && a_lastActiveEncounterSlot != a_slot)
            {
                PreviousSlot = a_lastActiveEncounterSlot;
            }
            else if(LastSelectedSlot != a_slot)
            {
                PreviousSlot = LastSelectedSlot;
            }

            LastSelectedSlot = a_slot;

            EncounterCard encounter = a_slot.TopCard as EncounterCard;

            bool slotComplete = a_slot.IsComplete;
            // debug cheat
            if (DebugMenu_Cheats.RunCompletedEncounters)
            {
                slotComplete = false;
            }

            // An encounter is engaged only if the slot is not complete, its top card is an
            // EncounterCard, and that card has not already been engaged in this chain.
            bool engageEncounterCard = !slotComplete && encounter != null && !m_engagedEncounterCards.Contains(encounter);

            // World positions are compared rather than CurrentSlot, so after TravelTo finishes the
            // re-entered call takes the post-move branch.
            if (PlayerCounter.transform.position != a_slot.transform.position)
            {
                EngageSlot_Move(a_slot, a_lastActiveEncounterSlot, engageEncounterCard);
            }
            else
            {
                List<Spice> postMoveSpices = a_slot.GetSpices(Spice.ActivationTriggerType.PostMove, m_engagedSpices);
                if (postMoveSpices.Count > 0)
                {
                    EngageSlot_ApplySpices(a_slot, fromSlot, a_lastActiveEncounterSlot, postMoveSpices, m_engagedSpices);
                }
                else
                {
                    EngageSlot_ActivateEncounterCard(a_slot, a_lastActiveEncounterSlot, encounter, engageEncounterCard);
                }
            }
        }
    }

    /// <summary>
    /// On success the chain continues through OnApplySpices with the continue flag the spices
    /// report. On failure only the moving-to slot is updated and no further stage is started from
    /// here.
    /// </summary>
    void EngageSlot_ApplySpices(MapLayoutSlot a_slot, MapLayoutSlot a_fromSlot, MapLayoutSlot a_lastActiveEncounterSlot, List<Spice> a_spices, List<Spice> a_engagedSpices)
    {
        System.Action<bool> onApplySpices = (continueEncounter) => OnApplySpices(a_fromSlot, continueEncounter, a_lastActiveEncounterSlot);
        System.Action onFailSpices = () => OnFailSpices(a_fromSlot);

        a_slot.ApplySpices(a_spices, onApplySpices, onFailSpices, a_engagedSpices);
    }

    /// <summary>
    /// The select animation plays before travel only when an encounter will be engaged. After
    /// arrival the chain re-enters for the same slot.
    /// </summary>
    void EngageSlot_Move(MapLayoutSlot a_slot, MapLayoutSlot a_lastActiveEncounterSlot, bool a_engageEncounterCard)
    {
        if (a_engageEncounterCard)
        {
            Dealer.Instance.PlayAnimation(Dealer.Animation.SelectEncounter);
        }

        PlayerCounter.TravelTo(a_slot, true, () => OnEngageComplete(true, a_slot, a_lastActiveEncounterSlot));
    }

    /// <summary>
    /// A non-zero false step counter cancels the engagement. The animation plays here only for an
    /// encounter on the slot the counter already occupied, since the move branch plays it
    /// otherwise.
    /// </summary>
    void EngageSlot_ActivateEncounterCard(MapLayoutSlot a_slot, MapLayoutSlot a_lastActiveEncounterSlot, EncounterCard a_encounterCard, bool a_engageEncounterCard)
    {
        a_engageEncounterCard &= (PlayerCounter.FalseStepCounter == 0);

        if (a_engageEncounterCard && (a_lastActiveEncounterSlot == a_slot))
        {
            Dealer.Instance.PlayAnimation(Dealer.Animation.SelectEncounter);
        }

        EngageSlot_TryEngageEncounterCard(a_slot, a_encounterCard, a_engageEncounterCard);
    }

    /// <summary>
    /// If spices moved the counter off a_fromSlot, the slot it landed on becomes the new target.
    /// </summary>
    void UpdateMovingToSlot(MapLayoutSlot a_fromSlot)
    {
        if (PlayerCounter.CurrentSlot != a_fromSlot)
            m_movingToSlot = PlayerCounter.CurrentSlot;
    }

    void OnApplySpices(MapLayoutSlot a_fromSlot, bool a_contine, MapLayoutSlot a_lastActivatedEncounterSlot)
    {
        UpdateMovingToSlot(a_fromSlot);

        OnEngageComplete(a_contine, m_movingToSlot, a_lastActivatedEncounterSlot);
    }

    void OnFailSpices(MapLayoutSlot a_fromSlot)
    {
        UpdateMovingToSlot(a_fromSlot);
    }

    /// <summary>
    /// The starvation check runs first; if the run ends, the only follow-up is unlocking the map's
    /// selection group. Otherwise it engages the given card, or the next queued encounter card, or
    /// ends the chain with Focus.
    /// </summary>
    void EngageSlot_TryEngageEncounterCard(MapLayoutSlot a_slot, EncounterCard a_card, bool a_engage)
    {
        if (Player.Instance.TryEndRun(PlayerDeathType.Starvation, () => UISelection.UnlockGroup(SelectableGroup)))
            return;

        if (a_engage)
        {
            RecordEncounterCardEngage(a_card);
            ActivateEncounterCard(a_slot, a_card, OnEngageComplete);
        }
        else if(Encounter.QueuedEncounterCards.Count > 0)
        {
            EncounterCard card = Encounter.QueuedEncounterCards.Dequeue();
            RecordEncounterCardEngage(card);
            ActivateEncounterCard(a_slot, card, OnEngageComplete);
        }
        else
        {          
            Focus(); 
        }
    }

    /// <summary>
    /// a_slot is null for the campfire. The completion lambda reads ActiveEncounterSlot when the
    /// card finishes, just before the next step clears it.
    /// </summary>
    void ActivateEncounterCard(MapLayoutSlot a_slot, EncounterCard a_card, Action<bool, MapLayoutSlot, MapLayoutSlot> a_callback)
    {
        a_card.PopHighlight();

        m_activeEncounterSlot = a_slot;

        Card.Activate(a_card, CardManager.Instance, (c) => OnActiveEncounterCardComplete_CardEventPostEncounterPreMap(c, ActiveEncounterSlot, a_callback));
    }

    /// <summary>
    /// After the card completes, the active slot is cleared and a wounds death check can end the
    /// run. Otherwise two events fire one after the other before the chain resumes.
    /// </summary>
    void OnActiveEncounterCardComplete_CardEventPostEncounterPreMap(Card a_card, MapLayoutSlot a_lastActivatedEncounterSlot, Action<bool, MapLayoutSlot, MapLayoutSlot> a_callback)
    {
        m_activeEncounterSlot = null;

        if (Player.Instance.TryEndRun(PlayerDeathType.Wounds, EngageSlot_Death))
            return;

        EventManager.Trigger<CardEventPostEncounterPreMap>(Agent.Make(a_card), (a) => OnActiveEncounterCardComplete_ChallengePostEncounterPreMap(a_card, a_lastActivatedEncounterSlot, a_callback));
    }

    void OnActiveEncounterCardComplete_ChallengePostEncounterPreMap(Card a_card, MapLayoutSlot a_lastActivatedEncounterSlot, Action<bool, MapLayoutSlot, MapLayoutSlot> a_callback)
    {
        EventManager.Trigger<SimpleEventChallengePostEncounterPreMap>(Agent.Make(a_card), (a) => OnActiveEncounterCardComplete_End(a_lastActivatedEncounterSlot, a_callback));
    }

    /// <summary>
    /// Passes continue=true with a null slot, so OnEngageComplete re-engages wherever the counter
    /// now stands.
    /// </summary>
    void OnActiveEncounterCardComplete_End(MapLayoutSlot a_lastActivatedEncounterSlot, Action<bool, MapLayoutSlot, MapLayoutSlot> a_callback)
    {
        UpdateSlots();
        a_callback(true, null, a_lastActivatedEncounterSlot);
    }

    /// <summary>
    /// A null slot falls back to the counter's current slot. When the chain stops, the anecdote
    /// check runs before selection is handed back.
    /// </summary>
    void OnEngageComplete(bool a_continue, MapLayoutSlot a_slot, MapLayoutSlot a_lastActivatedEncounterSlot)
    {
        if (a_continue)
        {
            MapLayoutSlot slot = a_slot != null ? a_slot : PlayerCounter.CurrentSlot;
            EngageSlot_Action(slot, a_lastActivatedEncounterSlot);
        }
        else
        {
            TryPostAnecdoteVoiceTrigger();
            Focus();
        }
    }

    void EngageSlot_Death()
    {
        Unfocus();
    }

    /// <summary>
    /// Ignores duplicates so each card appears once per chain.
    /// </summary>
    public void RecordEncounterCardEngage(EncounterCard a_encounterCard)
    {
        if (m_engagedEncounterCards.Contains(a_encounterCard))
            return;

        m_engagedEncounterCards.Add(a_encounterCard);
    }

    /// <summary>
    /// Fires at most once until m_anecdotePlayed is reset by Reset or restored by Load. With depth
    /// 2 and step 5, it plays once the level index is at least 2 and the counter's level move
    /// counter is at least 5.
    /// </summary>
    private void TryPostAnecdoteVoiceTrigger()
    {
        if (m_anecdotePlayed)
            return;

        Dungeon dungeon = Challenge.Instance.Dungeon;

        int anecdoteDepth;
        int anecdoteStep;

        dungeon.Size.GetAnecdoteLocation(dungeon, out anecdoteDepth, out anecdoteStep);

        if (dungeon.LevelIndex >= anecdoteDepth && m_playerCounter.LevelMoveCounter >= anecdoteStep)
        {
            m_anecdotePlayed = true;
            Voice.Instance.PostTrigger(Voice.Trigger.Anecdote);
        }
    }

    /// <summary>
    /// Refreshes slots, saves progress and asserts cards every time, since withSave is always true.
    /// Selection stays blocked until every SimpleEventOnMapFocus handler has finished, and then
    /// FocusComplete unlocks it.
    /// </summary>
    public void Focus()
    {
        UpdateSlots();

        bool withSave = true;
        if (withSave)
        {
            if (DebugMenu_Profiles.EnableHistory)
                DebugProfileHistory.SaveStep();
            ProfileManager.Instance.SaveProgress();

            Card.AssertCards();
        }

        UISelection.BlockSelection(SelectableGroup);
        EventManager.Trigger<SimpleEventOnMapFocus> ((a) => FocusComplete() );
    }

    /// <summary>
    /// Unlocks, makes this the active group, then locks it to the map.
    /// </summary>
    void FocusComplete()
    {
        UISelection.UnlockGroup(SelectableGroup);
        UISelection.TrySetGroup(SelectableGroup, false);
        UISelection.LockGroup(SelectableGroup);
    }

    /// <summary>
    /// Releases the map lock and blocks input while an engagement or death is handled.
    /// </summary>
    void Unfocus()
    {
        UISelection.UnlockGroup(SelectableGroup);
        UISelection.BlockSelection(SelectableGroup);
    }

    /// <summary>
    /// Does nothing while no layout exists, for example between DiscardMapLayout_Destroy and the
    /// next CreateLayout.
    /// </summary>
    void UpdateSlots()
    {
        if (m_mapLayout != null)
        {
            foreach (MapLayoutSlot slot in m_mapLayout.Slots)
            {
                slot.UpdateSlot();
            }

            UpdateInitialSelection();
        }
    }

    /// <summary>
    /// Picks as default selection the movable slot whose direction from the counter has the
    /// smallest QuickAngle to the counter's facing (Facing times Vector3.right). A slot straight
    /// ahead beats one off to the side. With no movable slot it falls back to LastSelectedSlot.
    /// </summary>
    void UpdateInitialSelection()
    {
        List<MapLayoutSlot> selectableSlots = new List<MapLayoutSlot>();

        foreach (MapLayoutSlot slot in m_mapLayout.Slots)
        {
            if (slot.CanMoveTo)
            {
                selectableSlots.Add(slot);
            }
        }

        MapLayoutSlot closestSlot = null;
        {
            float closestAngle = float.MaxValue;
            for (int i = 0; i < selectableSlots.Count; i++)
            {
                MapLayoutSlot selectableSlot = selectableSlots[i];

                Vector3 direction = (selectableSlot.transform.position - m_playerCounter.transform.position).normalized;
                float angle = MathUtils.QuickAngle(m_playerCounter.Facing * Vector3.right, direction);
                if (closestSlot == null || angle < closestAngle)
                {
                    closestSlot = selectableSlot;
                    closestAngle = angle;
                }
            }

            if (closestSlot != null)
            {
                m_selectableGroup.DefaultSelectable = closestSlot.Selectable;
            }
            else
            {
                m_selectableGroup.DefaultSelectable = LastSelectedSlot.Selectable;
            }
        }
    }

    /// <summary>
    /// Hovering any slot refreshes every slot, so slot visuals can respond to the hover.
    /// </summary>
    void OnSlotHovered(UISelectable a_selectable, bool a_hovered)
    {
        foreach (MapLayoutSlot slot in m_mapLayout.Slots)
        {
            slot.UpdateSlot();
        }
    }

    /// <summary>
    /// Re-selecting the current slot, or selecting while an Encounter instance exists, does
    /// nothing.
    /// </summary>
    void OnSlotSelected(UISelectable a_selectable)
    {
        MapLayoutSlot slot = a_selectable.GetComponent<MapLayoutSlot>();
        if (slot != LastSelectedSlot && Encounter.Instance == null)
        {
            Unfocus();
            EngageSlot(slot);
        }
    }

    /// <summary>
    /// Discards walls, then the slots in shuffled order, and afterwards destroys the layout.
    /// m_mapLayout is null from then until the next CreateLayout.
    /// </summary>
    public void DiscardMapLayout(MapDiscard.DiscardData a_discardData, System.Action a_callback)
    {
        m_mapLayout.DiscardWalls();

        CardTable.Instance.Prop.TriggerEffect("discard_map_start");

        List<MapLayoutSlot> allSlots = new List<MapLayoutSlot>(m_mapLayout.Slots);
        allSlots.Shuffle();

        m_mapDiscard.Execute(allSlots, a_discardData, () => DiscardMapLayout_Destroy(a_callback));
    }

    void DiscardMapLayout_Destroy(System.Action a_callback)
    {
        CardTable.Instance.Prop.TriggerEffect("discard_map_stop");

        Destroy(m_mapLayout.gameObject);
        m_mapLayout = null;

        if (a_callback != null)
            a_callback();
    }

    /// <summary>
    /// Passes the counter's continuation through, so the counter resumes only after visibility has
    /// been updated.
    /// </summary>
    void OnPlayerCounterMoved(Action a_callback)
    {
        RefreshVisibility(a_callback);
    }

    /// <summary>
    /// On focus gain it sets the map-view F3 button. It adds the campfire F2 button only when the
    /// challenge has a campfire card and access is neither blocked nor disabled, using the
    /// challenge's label and string library when the label has a key. It ghost-highlights top cards
    /// of selectable slots. On focus loss it pops highlights and clears both buttons.
    /// </summary>
    void OnFocus(UISelectableGroup a_group, bool a_focus)
    {
        if (a_focus)
        {
            NavBarButton.Data f3 = new NavBarButton.Data
            {
                Action = (s) => View(),
                Text = m_mapButtonText,
            };
            UI2D.Instance.PrimaryNavBar.SetF3Button(f3);

            IStringLibraryReader campfireText = m_campfireText;
            StringLibrary campfireStringLibrary = UIManager.StringLibrary;
            Challenge challenge = Challenge.Instance;
            if (challenge != null && challenge.CampfireCard != null && !challenge.BlockCampfireAccess && challenge.DisableCampfire == 0)
            {
                if ((challenge.CampfireLabel != null) && (challenge.CampfireLabel.HasKey))
                {
                    campfireText = challenge.CampfireLabel;
                    campfireStringLibrary = challenge.StringLibrary;
                }

                NavBarButton.Data f2 = new NavBarButton.Data
                {
                    Action = (s) => OpenCampfire(),
                    Text = campfireText,
                    StringLibrary = campfireStringLibrary,
                    Element = NavBarControl.NavElementTag.navbar_campfire,
                };
                UI2D.Instance.PrimaryNavBar.SetF2Button(f2);
            }

            for (int i = 0; i < MapLayout.Slots.Count; i++)
            {
                MapLayoutSlot slot = MapLayout.Slots[i];
                Card card = slot.TopCard;
                if (card != null && slot.Selectable.IsSelectable)
                {
                    slot.TopCard.PushHighlight(Card.HighlightType.Ghost);
                }
            }
        }
        else
        {
            for (int i = 0; i < MapLayout.Slots.Count; i++)
            {
                Card card = MapLayout.Slots[i].TopCard;
                if (card != null)
                {
                    card.PopHighlight();
                }
            }

            UI2D.Instance.PrimaryNavBar.ClearF2Button();
            UI2D.Instance.PrimaryNavBar.ClearF3Button();
        }
    }

    /// <summary>
    /// Blocks map input, pushes the map view menu, swaps F3 for a back button, and enables the
    /// free-moving reveal camera centred on the counter with the hand hidden.
    /// </summary>
    public void View()
    {
        UISelection.BlockSelection(SelectableGroup);

        MenuManager.Instance.Push(MenuManager.Instance.MapViewMenu);
        NavBarButton.Data returnButton = new NavBarButton.Data
        {
            Action = (s) => ReturnFromView(),
            Text = m_mapButtonBackText,
        };

        UI2D.Instance.PrimaryNavBar.SetF3Button(returnButton);
        UI2D.Instance.PrimaryNavBar.SetMoveControl(true);

        CardCamera.Instance.Add(CardCamera.Instance.RevealCamera);
        CardCamera.Instance.RevealCamera.EnableMovement(Map.Instance.PlayerCounter.transform.position);

        DeckManager.Instance.HidePlayerHand(false);
    }
    public void ReturnFromView()
    {
        StartCoroutine(DoReturnFromView());
    }

    /// <summary>
    /// Undoes View in reverse. It waits for the camera blend before showing the hand, popping the
    /// menu and refocusing the map, then resets the reveal camera.
    /// </summary>
    IEnumerator DoReturnFromView()
    {
        UI2D.Instance.PrimaryNavBar.SetMoveControl(false);
        UI2D.Instance.PrimaryNavBar.ClearF3Button();

        CardCamera.Instance.RevealCamera.DisableMovement();
        CardCamera.Instance.Remove(CardCamera.Instance.RevealCamera, 0f);

        yield return StartCoroutine(CardCamera.Instance.WaitForBlend());

        DeckManager.Instance.ShowPlayerHand(false);

        MenuManager.Instance.Pop(MenuManager.Instance.MapViewMenu.Priority);

        Focus();
        CardCamera.Instance.RevealCamera.ResetToStart();
    }

    /// <summary>
    /// Pre-fills the engaged lists with the current slot's encounter cards and spices. When the
    /// campfire completes and the slot is re-engaged, they do not trigger again. The campfire card
    /// is activated with no slot.
    /// </summary>
    void OpenCampfire()
    {
        UISelection.BlockSelection(SelectableGroup);

        m_engagedEncounterCards.Clear();
        m_engagedSpices.Clear();

        MapLayoutSlot slot = LastSelectedSlot;
        if(slot != null)
        {
            for(int i = 0; i < slot.Cards.Count; ++i)
            {
                EncounterCard card = slot.Cards[i] as EncounterCard;
                if(card != null)
                {
                    m_engagedEncounterCards.Add(card);
                }
            }

            for(int i = 0; i < slot.Spices.Count; ++i)
            {
                Spice spice = slot.Spices[i];
                if(spice != null)
                {
                    m_engagedSpices.Add(spice);
                }
            }
        }

        ActivateEncounterCard(null, Challenge.Instance.CampfireCard, OnCampfireComplete);
    }

    /// <summary>
    /// Continuing re-engages the current slot with a fresh chain origin; otherwise selection
    /// returns to the player.
    /// </summary>
    void OnCampfireComplete(bool a_continue, MapLayoutSlot a_slot, MapLayoutSlot a_lastActivatedEncounterSlot)
    {
        if (a_continue)
        {
            EngageSlot_Action(LastSelectedSlot, null);
        }
        else
        {
            Focus();
        }
    }

    /// <summary>
    /// Turns the counter to face along the start marker's right axis before moving it back there.
    /// </summary>
    public void ReturnPlayerCounter(Action a_callback)
    {
        PlayerCounter.Face(m_playerCounterStartPos.right);
        PlayerCounter.MoveTo(m_playerCounterStartPos.position, false, a_callback);
    }

    /// <summary>
    /// Must follow any change to the layout's slot objects, since both pathfinding and navigation
    /// read them.
    /// </summary>
    public void RefreshPathfinderNodes()
    {
        m_pathfinder.FindNodes(MapLayout.transform);

        RefreshSelectables();
    }

    /// <summary>
    /// The path is reported unsuccessful when the target slot is not in ActionableSlots, even if a
    /// route exists.
    /// </summary>
    public SimplePath FindActionablePath(SimplePathNode a_origin, SimplePathNode a_target)
    {
        SimplePath.SearchData searchData = new SimplePath.SearchData
        {
            Origin = a_origin,
            Target = a_target,
        };

        SimplePath path = m_pathfinder.FindPath(searchData);
        MapLayoutSlot targetSlot = a_target.GetComponent<MapLayoutSlot>();
        if (!MapLayout.ActionableSlots.Contains(targetSlot))
        {
            path.Successful = false;
        }

        return path;
    }

    /// <summary>
    /// Slots flagged to ignore visibility are always shown. With range -1 the distance stays -1 and
    /// passes. Otherwise the path Distance from LastSelectedSlot is compared with the range, and an
    /// unreachable slot counts as out of range. With range 1, a neighbour at distance 1 shows and a
    /// slot at 2 hides.
    /// </summary>
    bool IsSlotInVisbilityRange(MapLayoutSlot a_slot)
    {
        if (MapLayout.CheckIgnoreVisibilityRange(a_slot))
            return true;

        int distance = -1;
        if (m_visibilityRange >= 0)
        {
            SimplePath.SearchData searchData = new SimplePath.SearchData
            {
                Origin = LastSelectedSlot.SimplePathNode,
                Target = a_slot.SimplePathNode,
            };

            SimplePath path = PathFinder.FindPath(searchData);
            if (!path.Successful)
                return false;
            distance = path.Distance;
        }

        return distance <= m_visibilityRange;
    }

    public void RefreshVisibility(Action a_callback = null)
    {
        SetVisibility(m_visibilityRange, a_callback);
    }
    public void SetVisibility(int a_range, Action a_callback)
    {
        StartCoroutine(UpdateVisibility(a_range, a_callback));
    }

    /// <summary>
    /// Stores the new range and marks each slot hidden or shown. It then applies the change slot by
    /// slot in random order, pausing 0.05 seconds after each slot that reports a change. Four
    /// changed slots take about 0.2 seconds. It finishes with a slot refresh and the callback.
    /// </summary>
    public IEnumerator UpdateVisibility(int a_range, Action a_callback)
    {
        m_visibilityRange = a_range;

        // A copy, because the random loop below removes entries as it picks them.
        List<MapLayoutSlot> slots = new List<MapLayoutSlot>(MapLayout.Slots);
        for (int i = 0; i < MapLayout.Slots.Count; ++i)
        {
            MapLayoutSlot slot = MapLayout.Slots[i];
            if (!IsSlotInVisbilityRange(slot))
            {
                MapLayout.HideSlot(slot);
            }
            else
            {
                MapLayout.ShowSlot(slot);
            }
        }

        // Selecting after the hide event gets around issues of blank cards on the
        // map that aren't really interactable or for moving to following a stationary (in the same slot) encounter.
        while(slots.Count > 0)
        {
            int randomIndex = UnityEngine.Random.Range(0, slots.Count);
            MapLayoutSlot slot = slots[randomIndex];
            slots.RemoveAt(randomIndex);

            if (slot.UpdateVisibility(false))
            {
                yield return new WaitForSeconds(0.05f);
            }
        }

        UpdateSlots();

        if (a_callback != null)
            a_callback();
    }
}
