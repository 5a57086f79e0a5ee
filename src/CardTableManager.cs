/*
 * Runs the start of a dungeon on the card table: it readies the map, moves cards from the deck
 * builder and the starting deck into per-type decks, shows the challenge card and bets tokens,
 * equips default gear, then begins the level. Three start paths share StartNewDungeonCommon.
 * StartNewDungeon runs the animated particle deal. StartNewDungeonQuick deals instantly and then
 * runs the challenge-card and first-run intro sequence. SilentDungeonSetup deals instantly with
 * the decks hidden and leaves CompleteSilentDungeon to finish later. GetTargetDeck routes dealt
 * cards by CardType, and the reward-deck fill and SortDecks follow distribution in both the
 * animated and quick paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fentera.Particles.Forces;
using UnityEngine;

/// <summary>
/// Scene-wide manager for dealing a dungeon; it reads and drives other singletons (Challenge,
/// DeckManager, Map, Player, Voice) without null checks, so those must exist before any start path
/// runs.
/// </summary>
public class CardTableManager : MonoBehaviour
{
    /// <summary>
    /// Signature of the optional OnReturnToMap handler.
    /// </summary>
    public delegate void CardTableDelegate();

    #region Private Subclasses

    /// <summary>
    /// Per-start options passed from a start path into the common setup and the deal coroutines.
    /// </summary>
    private class DungeonSetupData
    {
        public ITransition Transition;
        /// <summary>
        /// Only the animated start sets this to true.
        /// </summary>
        public bool Animated;
        /// <summary>
        /// CardParticlesToDecks destroys every card in this list and empties it once the landing
        /// deal finishes.
        /// </summary>
        public List<Card> TamperCards = new List<Card>();
    }

    #endregion

    #region Private Variables

    [Header("Cards")]
    [SerializeField]
    private Map m_map;
    
    [SerializeField]
    private EncounterPanel m_encounterPanel;

    [Header("Music")] 
    [SerializeField]
    private SoundSet m_firstRunMapMusic;
    
    [SerializeField]
    private SoundSet m_mapMusic;

    [SerializeField]
    private SoundSet m_deckChangesSoundSet;
    
    [Header("Sounds")]
    [SerializeField]
    private SoundSet m_dealSoundSet;

    [SerializeField]
    private CustomisationHelper m_customisationHelper;

    [SerializeField]
    private FlightPath m_encounterInterruptFlightPath;

    [SerializeField]
    private DealSequenceCardContainerController m_cardController;

    /// <summary>
    /// At the start of the animated deal, each entry is tweened onto the card controller's orbit
    /// force, from its start value to its end value over its duration.
    /// </summary>
    [SerializeField]
    private CardParticleOrbitForce.OrbitPropertyTween[] m_orbitProperties;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy only while it still points at this object, so
    /// destroying an older manager cannot wipe the registration of a newer one.
    /// </summary>
    private static CardTableManager m_instance;

    /// <summary>
    /// Taken from the same GameObject in Awake; AnimatedDealDungeon yields on its Tamper call.
    /// </summary>
    private DeckTamperer m_deckTamperer;

    #endregion

    #region Public Properties

    public static CardTableManager Instance { get { return m_instance; } }
    public EncounterPanel EncounterPanel { get { return m_encounterPanel; } }
    public CardTableDelegate OnReturnToMap { set; get; }
    public DeckTamperer DeckTamperer { get { return m_deckTamperer; } }
    public FlightPath EncounterInterruptFlightPath { get { return m_encounterInterruptFlightPath; } }

    /// <summary>
    /// Prefers the current challenge's MapMusicSet and falls back to the serialized m_mapMusic when
    /// there is no challenge or the challenge has no set.
    /// </summary>
    public SoundSet MapMusic
    {
        get
        {
            Challenge challenge = Challenge.Instance;
            if (challenge != null)
            {
                MusicSet map = challenge.MapMusicSet;
                if (map != null)
                {
                    return map;
                }
            }
            return m_mapMusic;
        }
    }

    #endregion

    #region Unity Functions

    private void Awake()
    {
        m_instance = this;
        // GetComponent returns null when no DeckTamperer sits on this GameObject, and the animated
        // deal would then fail at its Tamper call.
        m_deckTamperer = GetComponent<DeckTamperer>();
    }

    private void OnDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    #endregion

    /// <summary>
    /// A registered OnReturnToMap handler replaces the default behaviour entirely. Otherwise the
    /// map is focused only when it already has a layout, and with neither the call does nothing.
    /// </summary>
    public void ReturnToMap()
    {
        if (OnReturnToMap != null)
        {
            OnReturnToMap();
        }
        else if (m_map.MapLayout != null)
        {
            m_map.Focus();
        }
    }

    #region Quick Starts
    
    /// <summary>
    /// Leaves the table set up but hidden. CompleteSilentDungeon must be called afterwards to reset
    /// the map, unhide the decks and run the challenge-card sequence that starts the level.
    /// </summary>
    public IEnumerator SilentDungeonSetup(ITransition a_transition)
    {
        DungeonSetupData setupData = new DungeonSetupData
        {
            Transition = a_transition,
            Animated = false
        };

        // do dungeon setup and build the map
        yield return StartCoroutine(StartNewDungeonCommon(setupData));

        // quickly distribute cards
        yield return StartCoroutine(SilentDealDungeon(a_transition));

        // hide the decks and spreads
        DeckManager.Instance.HideDecksAndSpreads(true);
    }

    /// <summary>
    /// Follows the same steps as QuickDealDungeon but leaves the music unchanged and does not show
    /// the player hand, which suits the hidden silent setup.
    /// </summary>
    private IEnumerator SilentDealDungeon(ITransition a_transition)
    {
        Challenge challenge = Challenge.Instance;
        Dungeon dungeon = challenge.Dungeon;
        DeckManager deckManager = DeckManager.Instance;

        DistributeStartingDeckQuick(dungeon, a_transition);
        // Started without being awaited, so the layout is built alongside the loadout and
        // equipment steps below.
        StartCoroutine(Map.Instance.CreateNextMapLayout(dungeon, true, null));

        // instantiate decks and arrange hands
        List<Fentera.Data.CardData> loadout = challenge.PlayerDeckData.LoadoutCardData;
        for (int i = 0; i < loadout.Count; i++)
        {
            // The starting deck was copied and dealt out just above, so only these loadout cards
            // end up in it before activation.
            Card.Create(loadout[i], deckManager.StartingDeck, true);
        }

        // equip defaults
        yield return StartCoroutine(challenge.InitDefaultEquipment(GameState_Map.FirstChallengeRun));
        
        // Walks backwards so that, if activating a card removes it from the starting deck, no card
        // is skipped.
        for (int i = deckManager.StartingDeck.Cards.Count - 1; i >= 0; i--)
        {            
            Card card = deckManager.StartingDeck.Cards[i];
            card.LoadoutActivate();        
        }
        
        // Passing true equips any chosen default with no delay.
        CheckAndCreateDefaultEquipment(Player.Instance.InventoryData, Equipment.EquipmentType.Weapon, true);
        CheckAndCreateDefaultEquipment(Player.Instance.InventoryData, Equipment.EquipmentType.Shield, true);
        CheckAndCreateDefaultEquipment(Player.Instance.InventoryData, Equipment.EquipmentType.Armour, true);
        CheckAndCreateDefaultEquipment(Player.Instance.InventoryData, Equipment.EquipmentType.Helm, true);

        // Stat and companion hands start blank here; the animated path instead fills the companion
        // hand from a dealt companion card when one is present.
        deckManager.StatHand.Init();
        deckManager.PlayerCompanionHand.Init();
    }

    /// <summary>
    /// Second half of the silent path; the challenge-card sequence and BeginLevel run in the
    /// coroutine started at the end.
    /// </summary>
    public void CompleteSilentDungeon()
    {
        Map.Instance.Reset();
        DeckManager.Instance.HideDecksAndSpreads(false);

        Challenge challenge = Challenge.Instance;
        Dungeon dungeon = challenge.Dungeon;

        StartCoroutine(CompleteQuickDungeon(challenge, dungeon));
    }

    public void StartNewDungeonQuick(ITransition a_transition)
    {
        /* we need quick started challenges to go through some of the same checks as dealt ones
         first we'll do all of the pre-swallow dungeon in one animation free setup */        
        StartCoroutine(DoStartNewDungeonQuick(a_transition));
    }

    /// <summary>
    /// The common setup is awaited, but the deal and the completion are started without waiting.
    /// Unity runs a started coroutine up to its first yield at once, so QuickDealDungeon
    /// distributes the starting deck and creates the loadout before CompleteQuickDungeon begins,
    /// and the two then run side by side.
    /// </summary>
    private IEnumerator DoStartNewDungeonQuick(ITransition a_transition)
    {
        Challenge challenge = Challenge.Instance;
        Dungeon dungeon = challenge.Dungeon;

        DungeonSetupData setupData = new DungeonSetupData
        {
            Transition = a_transition,
            Animated = false
        };

        // do dungeon setup and build the map
        yield return StartCoroutine(StartNewDungeonCommon(setupData));

        // quickly distribute cards
        StartCoroutine(QuickDealDungeon(a_transition));

        // complete the quick dungeon
        StartCoroutine(CompleteQuickDungeon(challenge, dungeon));
    }

    /// <summary>
    /// On a first challenge run it waits for voice clips to end and plays the intro, offers the
    /// gender choice, resets the primary menu stack to the map menu and switches to first-run map
    /// music. Then, on every run, it shows the challenge card, hands it to the player, places the
    /// player and begins the level.
    /// </summary>
    private IEnumerator CompleteQuickDungeon(Challenge a_challenge, Dungeon a_dungeon)
    {
        // on the first challenge run, play the introduction before the challenge card is shown
        if (GameState_Map.FirstChallengeRun)
        {
            // Polls once per frame until no voice clip is playing, so the intro never overlaps
            // earlier speech.
            while (Voice.Instance.CurrentClip != null)
            {
                yield return null;
            }
            // play intro vo
            bool viewedIntro = false;
            if (!viewedIntro)
            {
                Voice.Instance.PostTrigger(Voice.Trigger.Intro);
            }
            // show gender choice
            yield return StartCoroutine(m_customisationHelper.InitialGenderChoice());
            // show menus
            while (!MenuManager.Instance.PopAll(MenuManager.StackPriority.Primary)) { yield return null; }
            // PopAll and Push are retried every frame until they report success.
            while (!MenuManager.Instance.Push(MenuManager.Instance.MapMenu)) { yield return null; }
            // unset this tutorial music, and play the map music
            while (Voice.Instance.CurrentClip != null) { yield return null; }
            MusicManager.Instance.Replace(m_firstRunMapMusic);
            if (!viewedIntro)
            {
                Voice.Instance.PostTrigger(Voice.Trigger.Intro);
            }
            // wait a bit to let the trigger finish speaking
            while (Voice.Instance.CurrentClip != null) { yield return null; }
            // A one-second pause after speech ends, before the challenge-deal line is posted.
            yield return new WaitForSeconds(1.0f);

            Voice.Instance.PostTrigger(Voice.Trigger.ChallengeDeal);
        }

        // The card's audio trigger is used only on the first run. Otherwise an empty string is
        // passed, and ShowChallengeCard skips triggering.
        yield return StartCoroutine(ShowChallengeCard(a_challenge, true, GameState_Map.FirstChallengeRun ? "deal_display_challenge_fool" : string.Empty));

        // distribute stuff into the right decks
        Card.Deal(a_challenge.Card, DeckManager.Instance.PlayerChallengeHand, 1f, null);
        if (GameState_Map.FirstChallengeRun)
        {
            DeckManager.Instance.ShowPlayerHand(false, false);
        }
        // Cleared only after ShowChallengeCard and ShowPlayerHand, so both still see the first-run
        // state. Every later start of any path skips the intro.
        GameState_Map.FirstChallengeRun = false;

        // show the player sprite and position them to the left
        yield return StartCoroutine(Map.Instance.MovePlayerToStart(false));

        // Scores are set up before BeginLevel, the same order the animated path uses.
        InitScores();

        a_dungeon.BeginLevel(null);
    }

    #endregion

    #region Dungeon Starts

    /// <summary>
    /// Full animated start. a_onDealStart runs once, after the map and level are set up and before
    /// the deal animation, and is skipped when null.
    /// </summary>
    public IEnumerator StartNewDungeon(ITransition a_transition, System.Action a_onDealStart)
    {
        Challenge challenge = Challenge.Instance;
        Dungeon dungeon = challenge.Dungeon;

        DungeonSetupData setupData = new DungeonSetupData
        {
            Transition = a_transition,
            Animated = true
        };

        // do dungeon setup and build the map
        yield return StartCoroutine(StartNewDungeonCommon(setupData));

        if (a_onDealStart != null)
        {
            a_onDealStart();
        }

        // animate the deal
        yield return StartCoroutine(AnimatedDealDungeon(setupData));

        // show the player sprite and position them to the left
        yield return StartCoroutine(Map.Instance.MovePlayerToStart(false));

        InitScores();

        dungeon.BeginLevel(null);
    }

    /// <summary>
    /// Does nothing for unscored challenges; otherwise the score is set from the challenge card and
    /// the player's companion card.
    /// </summary>
    private void InitScores()
    {
        Challenge challenge = Challenge.Instance;

        if (challenge.IsScored)
        {
            // init score diamonds
            Player.Instance.InitScore(challenge.ChallengeCard, Player.Instance.CompanionCard);
        }
    }

    /// <summary>
    /// Shared setup for every start path: the map made ready for a new dungeon (its player counter
    /// made or renewed) and the dungeon's first level, on the map layout that its sources give. The
    /// deal that follows builds that map and fills it.
    /// </summary>
    private IEnumerator StartNewDungeonCommon(DungeonSetupData a_setupData)
    {
        Map.Instance.Reset();
        Dungeon dungeon = Challenge.Instance.Dungeon;
        dungeon.AddNewDungeonLevel(dungeon.GetNextMapLayout());
        yield break;
    }

    /// <summary>
    /// Animated deal with the dealer's DealStart animation. It gathers the builder decks, runs the
    /// particle deal, lets the dealer tamper, then lands the cards in their type decks. After that
    /// it fills the reward deck, shows the challenge card, builds the map, equips defaults and
    /// restores the starting deck's transform.
    /// </summary>
    private IEnumerator AnimatedDealDungeon(DungeonSetupData a_setupData)
    {
        // The dealer animation starts before any card moves, so it plays alongside the particle
        // deal below.
        Dealer.Instance.PlayAnimation(Dealer.Animation.DealStart);

        Challenge challenge = Challenge.Instance;
        Dungeon dungeon = challenge.Dungeon;
        DeckManager deckManager = DeckManager.Instance;

        // remember the starting deck's transform so it can be restored afterwards
        Transform cardTransform = deckManager.StartingDeck.transform;
        Transform cardTransformParent = cardTransform.parent;
        Vector3 cardTransformPosition = cardTransform.localPosition;
        Quaternion cardTransformRotation = cardTransform.localRotation;
        Vector3 cardTransformScale = cardTransform.localScale;

        Voice.Instance.PostTrigger(Voice.Trigger.RuleChanges);
        MusicManager.Instance.Replace(m_deckChangesSoundSet);

        // The stat hand is reset before the deal; the companion hand is set later in
        // CardParticlesToDecks.
        deckManager.StatHand.Init();

        // The particle world is respawned before the controller is activated, so the deal starts
        // from fresh particles.
        m_cardController.CardParticleWorld.RespawnAllParticles();
        m_cardController.gameObject.SetActive(true);

        CardParticleOrbitForce.OrbitPropertyTween[] orbitProperties = m_orbitProperties;
        for (int i = 0; i < orbitProperties.Length; i++)
        {
            CardParticleOrbitForce.OrbitPropertyTween param = orbitProperties[i];
            CardParticleOrbitForce.TweenProperty(m_cardController.OrbitForce, param.Property, param.StartValue, param.EndValue, param.Duration, param.Ease);
        }

        m_cardController.AnimateToEnd();

        // put cards into display spread
        DeckBuilderMode[] modes = DeckBuilder.Instance.AllModes;
        // Counts only deck builder cards. For example, with modes of 10 and 15 cards TotalCards is
        // 25, while dealtCards below will hold 26 because the challenge card is added first.
        m_cardController.TotalCards = modes.Sum(m => m.Deck.Container.Cards.Count);

        List<Card> dealtCards = new List<Card>();
        // The challenge card is dealt into the particle container with the rest; GetTargetDeck
        // later routes it to the token container by its Challenge type.
        dealtCards.Add(challenge.Card);

        m_cardController.Container.TriggerEffect("deal_torus_start");
        m_cardController.Container.TriggerEffect("torus_start");

        for (int i = 0; i < modes.Length; i++)
        {
            DeckBuilderMode mode = modes[i];
            List<Card> modeCards = mode.Deck.Container.Cards;

            for (int j = 0; j < modeCards.Count; j++)
            {
                dealtCards.Add(modeCards[j]);
            }

            // create stockpile cards
            if (mode.UseStockpileCards)
            {
                foreach (Card card in mode.StockpileCards)
                {
                    List<Fentera.Data.CardData> source = mode.Source;

                    // A stockpile card is created only if no card in the mode's source has the
                    // same Id, so cards already in the source are not duplicated in the stockpile
                    // deck.
                    if (!source.Any((Fentera.Data.CardData c) => c.Id == card.CardData.Id))
                    {
                        Card.Create(card, DeckManager.Instance.GetStockpileDeck(card.CardType), true);
                    }
                }
            }
        }

        // All collected cards fly into the controller container within one second in total,
        // without being arranged there.
        CardBatchDeal.Data dealData = new CardBatchDeal.Data
        {
            Cards = dealtCards,
            ToContainer = m_cardController.Container,
            MaxTotalDuration = 1f,
            Arrange = false
        };
        CardBatchDeal cardBatchDeal = Card.Deal(dealData);

        // Runs while the batch deal is still in flight; each mode clears its deck but keeps the
        // cards just dealt, so only the leftovers are removed.
        for (int i = 0; i < modes.Length; i++)
        {
            modes[i].ClearCardsExcluding(dealtCards);
        }

        // Checked once per frame until every card in the batch has arrived.
        while (!cardBatchDeal.Done)
        {
            yield return null;
        }

        // deal!
        m_cardController.AddLoops();
        // The deck builder is hidden only after its cards have reached the particle container.
        DeckBuilder.Instance.gameObject.SetActive(false);

        m_cardController.Container.TriggerEffect("deal_torus_stop");

        yield return new WaitForSeconds(2.0f);

        m_cardController.Container.TriggerEffect("deal_dealer_cards_display");
        // Yields on the tamper step, so the dealer-card enter effect follows only after tampering
        // has finished.
        yield return DeckTamperer.Tamper(true, DeckTamperer.TamperType.FirstDealSequence, null);
        m_cardController.Container.TriggerEffect("deal_dealer_cards_enter");
        yield return new WaitForSeconds(1.0f);

        m_cardController.Container.TriggerEffect("torus_stop");
        m_cardController.Container.TriggerEffect("deal_land_cards_start");

        // send the cards to their destinations by their card types
        yield return StartCoroutine(CardParticlesToDecks(a_setupData.TamperCards));

        // Runs after every particle card has landed in its deck, so the reward fill below sees the
        // full decks.
        m_cardController.Container.TriggerEffect("deal_land_cards_stop");
        m_cardController.Container.TriggerEffect("deal_display_challenge");

        // The reward deck is filled with animated timings, and before SortDecks so the reward deck
        // is sorted too.
        if (dungeon.UseRewardDeck)
        {
            FillRewardDeck(false);
        }

        SortDecks();
        yield return StartCoroutine(ShowChallengeCard(challenge, false, String.Empty));

        // deal challenge card to map challenge deck
        Card.Deal(challenge.Card, DeckManager.Instance.PlayerChallengeHand, 1f, (c, cc) => ChallengeMap.Instance.Cleanup());

        // play the map music
        MusicManager.Instance.Replace(MapMusic);

        // Awaited here, unlike in the quick and silent paths, so equipment is set up only after
        // the map exists.
        yield return StartCoroutine(Map.Instance.CreateNextMapLayout(dungeon, false, null));

        // wait until the deal to equip check
        yield return StartCoroutine(challenge.InitDefaultEquipment(GameState_Map.FirstChallengeRun));

        // Without the quick flag each default item is equipped with a half-second delay.
        CheckAndCreateDefaultEquipment(Player.Instance.InventoryData, Equipment.EquipmentType.Weapon);
        CheckAndCreateDefaultEquipment(Player.Instance.InventoryData, Equipment.EquipmentType.Shield);
        CheckAndCreateDefaultEquipment(Player.Instance.InventoryData, Equipment.EquipmentType.Armour);
        CheckAndCreateDefaultEquipment(Player.Instance.InventoryData, Equipment.EquipmentType.Helm);

        // show player and advisors
        deckManager.ShowPlayerHand(a_setupData.Transition.Skip, false);

        // Restores the starting deck's parent and local transform saved at the start, undoing
        // whatever the deal did to it.
        cardTransform.parent = cardTransformParent;
        cardTransform.localPosition = cardTransformPosition;
        cardTransform.localRotation = cardTransformRotation;
        cardTransform.localScale = cardTransformScale;
    }

    /// <summary>
    /// Empties the particle controller into the real decks. A companion card sets up the companion
    /// hand; loadout cards are activated one per frame; every other card is batch-dealt to the deck
    /// chosen by GetTargetDeck. Afterwards the tamper cards are destroyed and the controller is
    /// cleared and hidden.
    /// </summary>
    private IEnumerator CardParticlesToDecks(List<Card> tamperCards)
    {
        Challenge challenge = Challenge.Instance;

        // Works on a copy, so removing cards from the controller inside the loop cannot disturb
        // the enumeration.
        List<Card> allCards = new List<Card>(m_cardController.Container.Cards);
        List<Card> encounterCards = new List<Card>();
        List<Card> loadoutCards = new List<Card>();
        bool savedCompanion = false;

        foreach (Card card in allCards)
        {
            // recreate the companion hand if this is a companion card
            if (card is CompanionCard)
            {
                // The companion card goes straight into the companion hand and is taken out of the
                // controller, never reaching the batch deal.
                DeckManager.Instance.PlayerCompanionHand.Init(card as CompanionCard);
                m_cardController.RemoveCard(card);
                savedCompanion = true;
                continue;
            }

            // keep a note of any loadout EQ cards so they can share timings
            if (challenge.PlayerDeckData.LoadoutCardData.FirstOrDefault(c => c.Id == card.CardData.Id) != null)
            {
                // A card counts as loadout when its Id matches any loadout data entry.
                loadoutCards.Add(card);
            }
            else
            {
                encounterCards.Add(card);
            }
        }

        // reset companion hand (blank) if nothing was set above
        if (!savedCompanion)
        {
            // Without a dealt companion card, the hand is reset to blank.
            DeckManager.Instance.PlayerCompanionHand.Init();
        }

        // activate loadout eq one per frame
        for (int i = 0; i < loadoutCards.Count; i++)
        {            
            // Each loadout card is activated and removed before the frame yields, giving the
            // loadout cards a shared one-per-frame timing.
            loadoutCards[i].LoadoutActivate();
            m_cardController.RemoveCard(loadoutCards[i]);

            yield return null;
        }

        {
            // Encounter cards are dealt back to front within 2.5 seconds at most, with an
            // acceleration rate of 0.98, and each card leaves the controller as it is dealt.
            CardBatchDeal.Data dealData = new CardBatchDeal.Data
            {
                Cards = encounterCards,
                GetContainer = GetTargetDeck,
                Direction = CardBatchDeal.Direction.BackToFront,
                MaxTotalDuration = 2.5f,
                AccelerationRate = 0.98f,
                OnDealAction = (c) => m_cardController.RemoveCard(c)
            };
            CardBatchDeal cardBatchDeal = Card.Deal(dealData);

            // Tolerates a null result from Card.Deal and then skips the wait.
            while (cardBatchDeal != null && !cardBatchDeal.Done)
            {
                yield return null;
            }
        }

        // clean up tampers
        for (int i = tamperCards.Count - 1; i >= 0; i--)
        {            
            // Walks backwards so RemoveAt keeps the remaining indexes valid while each tamper card
            // is taken from its container and destroyed.
            Card card = tamperCards[i];
            card.Container.RemoveCard(card);
            Destroy(card.gameObject);
            tamperCards.RemoveAt(i);
        }

        // clear the controller's cards
        m_cardController.Cards.Clear();
        // The controller is hidden after its card list is cleared, ready to be reactivated by the
        // next animated deal.
        m_cardController.gameObject.SetActive(false);
    }

    #endregion

    /// <summary>
    /// Deals the challenge card to its token container and triggers the audio effect when one is
    /// given. On a first run it waits for speech to end. Then it bets challenge tokens or plays the
    /// dealer's end animation, and finally pauses one second.
    /// </summary>
    private IEnumerator ShowChallengeCard(Challenge a_challenge, bool a_isQuick, string a_audioTrigger)
    {
        CardContainer container = TokenManager.Instance.GetContainerForCard(a_challenge.Card, false);
        Card.DealData dealData = new Card.DealData
        {
            Card = a_challenge.Card,
            ToContainer = container
        };
        Card.Deal(dealData);

        // challenge card is on display
        if (!string.IsNullOrEmpty(a_audioTrigger))
        {
            a_challenge.Card.TriggerEffect(a_audioTrigger);
        }

        if (GameState_Map.FirstChallengeRun)
        {
            while (Voice.Instance.CurrentClip != null)
            {
                yield return null;
            }
        }

        // Don't deal tokens if NoDeal setting is on (eg CSP3-Q1)
        if (a_challenge.ChallengeSetup.NoDeal)
        {
            // With NoDeal set, the coroutine ends here, skipping tokens, the dealer animations and
            // the final one-second pause.
            yield break;
        }

        // determine whether to deal tokens
        if (a_challenge.Card.CanGiveTokens || a_challenge.Data.TimesCompleted == 0)
        {
            // Tokens are bet when the card can give them or the challenge has never been
            // completed; a challenge with TimesCompleted 0 is always bet, whatever CanGiveTokens
            // says. The dealer's token animation is skipped on the first run.
            if (!GameState_Map.FirstChallengeRun)
            {
                Dealer.Instance.PlayAnimation(Dealer.Animation.DealDisplayToken);
            }

            yield return StartCoroutine(TokenManager.Instance.BetChallengeTokens(a_challenge));
        } else {
            // No tokens are dealt in this case, so the dealer goes straight to the end animation.
            Dealer.Instance.PlayAnimation(Dealer.Animation.DealEnd);
        }

        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Instant deal for the quick path. It switches to the map music at once and, unlike the silent
    /// path, shows the player hand immediately.
    /// </summary>
    private IEnumerator QuickDealDungeon(ITransition a_transition)
    {
        Challenge challenge = Challenge.Instance;
        Dungeon dungeon = challenge.Dungeon;
        DeckManager deckManager = DeckManager.Instance;

        DistributeStartingDeckQuick(dungeon, a_transition);
        MusicManager.Instance.Replace(MapMusic);
        // Not awaited, so the layout builds while the loadout is created and equipped.
        StartCoroutine(Map.Instance.CreateNextMapLayout(dungeon, true, null));

        // instantiate decks and arrange hands
        List<Fentera.Data.CardData> loadout = challenge.PlayerDeckData.LoadoutCardData;
        for (int i = 0; i < loadout.Count; i++)
        {
            Card.Create(loadout[i], deckManager.StartingDeck, true);
        }

        // equip defaults
        yield return StartCoroutine(challenge.InitDefaultEquipment(GameState_Map.FirstChallengeRun));

        // Do this afterwards so any effects of dungeon opening cards are accounted for.
        for (int i = deckManager.StartingDeck.Cards.Count - 1; i >= 0; i--)
        {            
            Card card = deckManager.StartingDeck.Cards[i];
            card.LoadoutActivate();
        }
        CheckAndCreateDefaultEquipment(Player.Instance.InventoryData, Equipment.EquipmentType.Weapon, true);
        CheckAndCreateDefaultEquipment(Player.Instance.InventoryData, Equipment.EquipmentType.Shield, true);
        CheckAndCreateDefaultEquipment(Player.Instance.InventoryData, Equipment.EquipmentType.Armour, true);
        CheckAndCreateDefaultEquipment(Player.Instance.InventoryData, Equipment.EquipmentType.Helm, true);

        deckManager.StatHand.Init();
        deckManager.PlayerCompanionHand.Init();

        deckManager.ShowPlayerHand(true, false);
    }
    
    #region Helper Functions
    
    /// <summary>
    /// Applies the card set's CardSortConfig to the card when its GameObject has one, then sets the
    /// dealer's mark only if a_dealersMark is true.
    /// </summary>
    private void ModifyChallengeDeckCard(Card a_card, CardSet a_cardSet, bool a_dealersMark)
    {
        // hacking this up to put challenge mods on the cards
        CardSortConfig config = a_cardSet.GetComponent<CardSortConfig>();

        if (config != null)
        {
            config.ApplyConfig(a_card);
        }

        if (a_dealersMark)
        {
            // set dealers mark
            a_card.SetMark(CardManager.Instance.DealerCardMark);
        }
    }

    /// <summary>
    /// Sends every starting deck card to its type deck with zero durations and the given
    /// transition, creates the stockpile cards, fills the reward deck without animation when the
    /// dungeon uses one, and sorts the decks.
    /// </summary>
    private void DistributeStartingDeckQuick(Dungeon a_dungeon, ITransition a_transition)
    {
        CardContainer container = DeckManager.Instance.StartingDeck;
        // A copy is dealt, so moving cards out of the starting deck does not change the list being
        // dealt.
        List<Card> allCards = new List<Card>(container.Cards);

        CardBatchDeal.Data dealData = new CardBatchDeal.Data
        {
            Cards = allCards,
            GetContainer = GetTargetDeck,
            MaxTotalDuration = 0f,
            Direction = CardBatchDeal.Direction.BackToFront,
            Transition = a_transition,
            Duration = 0f,
            Interval = 0f
        };
        Card.Deal(dealData);

        // create stockpile cards for each mode
        foreach (DeckBuilderMode mode in DeckBuilder.Instance.AllModes)
        {
            if (mode.UseStockpileCards)
            {
                foreach(Card card in mode.StockpileCards)
                {
                    List<Fentera.Data.CardData> source = mode.Source;

                    if (!source.Any((Fentera.Data.CardData c) => c.Id == card.CardData.Id))
                    {
                        // Same rule as the animated deal: a stockpile card is created only when
                        // its Id is missing from the mode's source.
                        Card.Create(card, DeckManager.Instance.GetStockpileDeck(card.CardType), true);
                    }
                }
            }
        }

        if (a_dungeon.UseRewardDeck)
        {
            FillRewardDeck(true);
        }

        SortDecks();
    }

    /// <summary>
    /// Routes a card to its deck by CardType. An encounter card that is the challenge's campfire
    /// card goes to the campfire deck. Trial and Adventure cards share the trial deck, and
    /// challenge cards go to the token container. Any other CardType throws
    /// ArgumentOutOfRangeException, so a new card type needs a case here before it can be dealt.
    /// </summary>
    private CardContainer GetTargetDeck(Card a_card)
    {
        DeckManager deckManager = DeckManager.Instance;

        switch (a_card.CardType)
        {
            case CardType.Encounter:
                // The null check lets encounter cards be routed even when no challenge exists.
                if (Challenge.Instance != null && Challenge.Instance.CampfireCard == a_card)
                {
                    return deckManager.CampfireDeck;
                }
                return deckManager.EncounterDeck;
            case CardType.Monster:
                return deckManager.MonsterDeck;
            case CardType.Companion:
                return deckManager.CompanionDeck;
            case CardType.Equipment:
                return deckManager.EquipmentDeck;
            case CardType.Gain:
                return deckManager.GainDeck;
            case CardType.Blessing:
                return deckManager.BlessingDeck;
            case CardType.Curse:
                return deckManager.CurseDeck;
            case CardType.Pain:
                return deckManager.PainDeck;
            case CardType.Challenge:
                return TokenManager.Instance.GetContainerForCard(a_card, false);
            case CardType.Trial:
            case CardType.Adventure:
                return deckManager.TrialDeck;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Sorts nine decks, the reward deck included; the companion and campfire decks are not sorted
    /// here.
    /// </summary>
    private void SortDecks()
    {
        DeckManager deckManager = DeckManager.Instance;

        deckManager.EncounterDeck.Sort();
        deckManager.MonsterDeck.Sort();
        deckManager.EquipmentDeck.Sort();
        deckManager.GainDeck.Sort();
        deckManager.BlessingDeck.Sort();
        deckManager.CurseDeck.Sort();
        deckManager.PainDeck.Sort();
        deckManager.TrialDeck.Sort();
        deckManager.RewardDeck.Sort();
    }

    /// <summary>
    /// Acts only when the slot of this equipment type is empty. It gathers the reserve cards
    /// flagged Default in that category and picks one at random, equipping it only if it can be
    /// equipped. When the picked card cannot be equipped, no other candidate is tried and the slot
    /// stays empty.
    /// </summary>
    private void CheckAndCreateDefaultEquipment(Inventory.Data a_inventoryData, Equipment.EquipmentType a_equipmentType, bool a_quick = false)
    {
        if (Inventory.GetEquippedCard(a_inventoryData, a_equipmentType) == null)
        {
            List<EquipmentCard> tempList = new List<EquipmentCard>();

            for (int i = 0; i < a_inventoryData.Reserve.Count; i++)
            {
                EquipmentCard card = a_inventoryData.Reserve[i];

                // Null entries in the reserve are skipped.
                if (card != null && card.CardData.Default && card.EquipmentCategory == a_equipmentType)
                {
                    tempList.Add(card);
                }
            }

            if (tempList.Count > 0)
            {
                // The integer Random.Range excludes its upper bound, so with two candidates the
                // index is 0 or 1.
                EquipmentCard eq = tempList[UnityEngine.Random.Range(0, tempList.Count)];

                if (eq.CanEquip)
                {
                    // The card leaves the reserve before it is equipped.
                    PlayerEquipment.Unreserve(eq, null);
                    float delay = a_quick ? 0f : 0.5f;
                    PlayerEquipment.Equip(eq, null, delay);
                }
            }
        }
    }

    /// <summary>
    /// Moves platinum cards from the encounter and equipment stockpiles and decks, and premium
    /// cards from the blessing deck, into the reward deck, then caches the reward deck for
    /// analytics.
    /// </summary>
    private void FillRewardDeck(bool a_quick)
    {
        DeckManager deckManager = DeckManager.Instance;

        FillRewardDeck(deckManager.EncounterStockpile, c => c.Rarity == CardRarity.Platinum, a_quick);
        FillRewardDeck(deckManager.EncounterDeck, c => c.Rarity == CardRarity.Platinum, a_quick);
        FillRewardDeck(deckManager.EquipmentStockpile, c => c.Rarity == CardRarity.Platinum, a_quick);
        FillRewardDeck(deckManager.EquipmentDeck, c => c.Rarity == CardRarity.Platinum, a_quick);
        FillRewardDeck(deckManager.BlessingDeck, c => (c as ModifierCard).Premium, a_quick);

        // cache for analytics
        Analytics.CacheRewardDeck();
    }

    /// <summary>
    /// Collects the matching cards first and only then deals them, so the deal cannot change which
    /// cards are picked. A null condition takes every card, and an empty match deals nothing.
    /// </summary>
    private void FillRewardDeck(CardContainer a_cardContainer, Func<Card, bool> a_condition, bool a_quick)
    {
        // get the cards matching the condition
        List<Card> cards = new List<Card>();
        for (int i = 0; i < a_cardContainer.Cards.Count; i++)
        {
            Card card = a_cardContainer.Cards[i];
            if (a_condition == null || a_condition(card))
            {
                cards.Add(card);
            }
        }

        // got some, deal them to the reward deck
        if (cards.Count > 0)
        {
            CardBatchDeal.Data dealData = new CardBatchDeal.Data
            {
                Cards = cards,
                ToContainer = DeckManager.Instance.RewardDeck
            };

            // Quick fills zero both timings so the cards move at once; otherwise the batch deal's
            // own default timings apply.
            if (a_quick)
            {
                dealData.MaxTotalDuration = 0f;
                dealData.Duration = 0f;
            }
            
            Card.Deal(dealData);
        }
    }

    #endregion
}
