/*
 * Moves the game from the card table or challenge map into a customisation scene, then hands
 * control to GameState_Customisation. OnEnter starts Startup, which waits for menu transitions,
 * pushes the customisation menu, picks a scene, gathers companion cards, runs LoadLevel and then
 * LevelTransition. LoadLevel branches on the static Origin: from the card table the encounter's
 * cards fly into a wormhole, and from the challenge map a dealt campfire card opens one. Both
 * paths store m_effectCard, whose portal effect LevelTransition later stops. Callers set the
 * static fields before entry, and StaticReset clears Target, TargetScene and GetCompanions but
 * leaves Origin and Settings.
 */
using Fentera.Cameras;
using Fentera.EnvironmentalStates;
using Fentera.Graphics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Game state that also serves as the ITransition handed to the entry camera and as the selection
/// object whose hover is cleared once the scene is active.
/// </summary>
public class GameState_Customisation_In : GameState, ITransition, IUISelectionObject
{
    /// <summary>
    /// Supplies the companion list for card-table entries; when set, it replaces the player's
    /// single companion in InitialiseCompanions.
    /// </summary>
    public delegate List<CompanionCard> CompanionDelegate();

    /// <summary>
    /// Timings in seconds. With three encounter cards and CardSplitTime 0.4, ArrangeCard starts
    /// cards at 0, 0.4 and 0.8 and ends at 1.2, while the last card, at EncounterFlightTime 1,
    /// lands at 1.8.
    /// </summary>
    [Serializable]
    public struct TransitionInTimes
    {
        public float EncounterFlightTime;
        public float EncounterPauseTime;
        public float CardSplitTime;
        public float WormholeDelay;
    }

    /// <summary>
    /// Chooses the entry animation in LoadLevel and the companions in InitialiseCompanions; Combat
    /// takes neither branch and gathers no companions.
    /// </summary>
    public enum CustomisationOrigin
    {
        CardTable,
        ChallengeMap,
        Combat,
    }

    [SerializeField]
    private CustomisationHelper m_customisationHelper;
    [SerializeField]
    private Menu m_customisationMenu;
    [SerializeField]
    private Camera m_cardTable3DUICamera;
    [SerializeField][AssetLinkType(typeof(EncounterCard))]
    private CardLink m_campfireCard;

    [Header("Scene Entry")]
    [SerializeField]
    private AnimatedCamera m_animatedEntryCamera;

    [SerializeField]
    private TransitionInTimes m_transitionTimes = new TransitionInTimes()
    {
        EncounterFlightTime = 1f,
        EncounterPauseTime = .5f,
        CardSplitTime = .4f,
        WormholeDelay = 1.5f
    };
    /// <summary>
    /// Static, so it persists between entries; Startup rewrites CardTable to Combat after loading,
    /// and StaticReset leaves it untouched.
    /// </summary>
    public static CustomisationOrigin Origin = CustomisationOrigin.CardTable;
    public static Transform Target;
    public static Scene TargetScene { get; set; }
    /// <summary>
    /// Cleared by StaticReset, so callers must set it before each entry.
    /// </summary>
    public static CompanionDelegate GetCompanions { get; set; }

    private EnterCombatCamera m_enterCamera;
    private List<CompanionCard> m_companionCards;
    private Card m_campfireCardPrefab;
    /// <summary>
    /// Resolves the link on first read and caches the result; a null result is resolved again on
    /// the next read.
    /// </summary>
    public Card CampfireCard
    {
        get
        {
            if (m_campfireCardPrefab == null)
            {
                m_campfireCardPrefab = m_campfireCard.Resolve();
            }
            return m_campfireCardPrefab;
        }
    }
    /// <summary>
    /// Card whose "combat_portal_start" and "combat_portal_stop" effects open and close the portal;
    /// set in either animation path, then read by TriggerWormhole and LevelTransition.
    /// </summary>
    private EncounterCard m_effectCard;

    /// <summary>
    /// Gets the settings - The customisation settings to apply based on thre origin.
    /// </summary>
    public static UICustomisation.CustomisationSettings Settings;

    public static void StaticReset()
    {
        Target = null;
        TargetScene = null;
        GetCompanions = null;
    }

    protected override void OnEnter()
    {
        // Removed again in OnExit, so repeated entries do not stack handlers.
        Game.OnStaticReset += StaticReset;

        UnityEngine.Debug.Log("GameState_Customisation_In.OnEnter");
        // Stays disabled for the whole state; OnExit restores it.
        UIInputManager.DisableCursor = true;
        StartCoroutine(Startup());
    }

    protected override void OnExit()
    {
        UnityEngine.Debug.Log("GameState_Customisation_In.OnExit");
        // Pairs with the Push in Startup, using the same menu's priority.
        MenuManager.Instance.Pop(m_customisationMenu.Priority);

        UIInputManager.DisableCursor = false;
        StaticReset();

        Game.OnStaticReset -= StaticReset;
    }

    private IEnumerator Startup()
    {
        // Held for the full startup and cleared only after CompleteStartup.
        VsyncManager.SyncToRefreshOverrride = true;

        if (Origin == CustomisationOrigin.ChallengeMap)
        {
            // @bug 32455 - Hide decks and cards on the map, so that we won't see them leavngthe scene when we return
            DeckBuilder.Instance.gameObject.SetActive(false);
        }

        // The menus popped on the way here (the challenge map's) finish leaving first.
        while (MenuManager.Instance.IsTransitioning)
        {
            yield return null;
        }

        // If the push fails, loading and the transition are skipped and the state switches
        // straight away.
        if (MenuManager.Instance.Push(m_customisationMenu))
        {
            if (TargetScene == null)
            {
                // Falls back to a random customisation scene when no caller chose one.
                TargetScene = m_customisationHelper.RandomCustomisationScene;
            }

            // Must run before LoadLevel, because PreloadAssets and LoadCompanion iterate
            // m_companionCards.
            InitialiseCompanions();

            yield return StartCoroutine(LoadLevel());

            // Checked after LoadLevel so that LoadLevel still took the card-table branches before
            // Origin becomes Combat.
            if (Origin == CustomisationOrigin.CardTable)
            {
                // Load actual companions
                CustomisationManager.Instance.ApplyCompanionEffects();

                // The encounter's cards went in as into a combat, so the way back is a combat's.
                Origin = CustomisationOrigin.Combat;
            }

            yield return StartCoroutine(LevelTransition());
        }

        CompleteStartup();

        VsyncManager.SyncToRefreshOverrride = false;
    }

    void PreloadAssets()
    {
        // Starts preloading the first AI template of each companion's spawner; LoadCompanion later
        // waits on the same refs. An empty list preloads nothing.
        if (m_companionCards.Count > 0)
        {
            foreach (CompanionCard card in m_companionCards)
            {
                var templates = card.AISpawnerPrefab.Templates;
                if (templates.Length > 0)
                {
                    templates[0].Ref.Preload();
                }
            }
        }
    }

    IEnumerator AnimateCardsIntoWormhole()
    {
        // animate card
        // trigger wormhole to push cards into level
        // wait for wormhole complete

        CardCamera cardCamera = CardCamera.Instance;

        cardCamera.Animator.ResetAnimator();

        // @bug 12432 - If we're performing a combat test alert the dealer that we're intro-ing into combat.
        Dealer.Instance.PlayAnimation(Dealer.Animation.CombatIntro);

        // This camera stays on the card camera until LevelTransition removes it.
        m_enterCamera = cardCamera.EnterCombatCamera;
        cardCamera.Add(m_enterCamera);

        m_enterCamera.Interpolator.Play(DeckManager.Instance.CombatIntroContainer.transform);

        var waitingForWormhole = true;

        // Must be set before TriggerWormhole starts, because that coroutine triggers its effect on
        // the first frame.
        m_effectCard = Encounter.Instance.Card as EncounterCard;

        UI3D.Instance.Wormhole.Setup(new List<Card>(), null, MeshWormhole.WormholeDestination.Customisation);
        // Runs alongside AnimateCards; the callback clears the flag only after
        // BeginWormholeTransition finishes, so the final loop waits for both.
        StartCoroutine(TriggerWormhole(() =>
        {
            waitingForWormhole = false;
        }));

        // animate cards into wormhole
        yield return StartCoroutine(AnimateCards());

        while (waitingForWormhole) yield return null;
    }

    IEnumerator AnimateCampfireCard()
    {
        // put campfire card on card table
        // zoom camera out and point cards towards wormhole
        // trigger wormhole with campfire card to push campfire card into new world
        // wait for wormhole complete

        var cardCamera = CardCamera.Instance;
        m_enterCamera = cardCamera.EnterCustomisationMapCamera;
        cardCamera.Add(m_enterCamera);

        m_enterCamera.Interpolator.Play(DeckManager.Instance.ChallengeMapCampIntroContainer.transform);

        // Created in the challenge card container, then given one frame before it is dealt.
        var campfire = Card.Create(CampfireCard, ChallengeMap.Instance.ChallengeCardContainer, false);
        yield return null;

        var waitingForWormhole = true;

        // Create effect card - Move card to trigger container until wormhole opens
        m_effectCard = campfire as EncounterCard;
        // Started before the wormhole Setup, but its first wait lasts at least WormholeDelay, so
        // Setup always comes before BeginWormholeTransition.
        StartCoroutine(TriggerWormhole(() =>
        {
            waitingForWormhole = false;
        }));

        UI3D.Instance.Wormhole.Setup(new List<Card>(), null, MeshWormhole.WormholeDestination.Customisation);

        Card.DealData data = new Card.DealData();
        data.Card = campfire;
        data.ToContainer = DeckManager.Instance.ChallengeMapCampIntroContainer;
        // Deals the campfire card over 2 seconds; the loop below waits until the container stops
        // transitioning.
        data.Duration = 2f;
        Card.Deal(data);

        // Wait for card to get to trigger position
        while (DeckManager.Instance.ChallengeMapCampIntroContainer.IsTransitioning()) yield return null;

        while (waitingForWormhole && !DebugMenu_Cheats.InfiniteCombatIntro) yield return null;

        // With the cheat on, the wait above exits at once. This block shows the wormhole, stops
        // the portal, fades it out, discards the card, waits 6 seconds and recurses, so the intro
        // repeats for as long as the cheat stays set.
        if (DebugMenu_Cheats.InfiniteCombatIntro)
        {
            yield return StartCoroutine(UI3D.Instance.FadeMeshWormholeIn());

            m_effectCard.TriggerEffect("combat_portal_stop");
            yield return new WaitForSeconds(2f);
            yield return StartCoroutine(UI3D.Instance.FadeMeshWormholeOut(UI3D.Instance.UICameraFade));

            Card.Discard(campfire);

            CardCamera.Instance.Remove(m_enterCamera, 0f);

            yield return new WaitForSeconds(6f);

            yield return StartCoroutine(AnimateCampfireCard());
        }
    }

    /// <summary>
    /// Both lists hold the same snapshot of the encounter container's cards, so the loop is
    /// unaffected if the container changes while cards move.
    /// </summary>
    IEnumerator AnimateCards()
    {
        var deckManager = DeckManager.Instance;

        List<Card> cards = new List<Card>();
        List<Card> allCards = new List<Card>();

        allCards.AddRange(deckManager.EncounterContainer.Cards);
        cards.AddRange(allCards);

        UI3D.Instance.Wormhole.Setup(new List<Card>(cards), null, MeshWormhole.WormholeDestination.Customisation);

        yield return StartCoroutine(ArrangeCard(allCards, cards, deckManager.CombatIntroContainer.transform, deckManager.CombatIntroContainer.Layout, m_transitionTimes.EncounterFlightTime));
    }

    /// <summary>
    /// Starts one card at a time and waits CardSplitTime after each, including the last, so the
    /// total time is the card count times CardSplitTime.
    /// </summary>
    IEnumerator ArrangeCard(List<Card> a_cards, List<Card> a_allCards, Transform a_parent, CardContainerLayout a_layout, float a_duration)
    {
        for (int i = 0; i < a_cards.Count; ++i)
        {
            Card card = a_cards[i];
            CardContainer.ArrangeCard(new CardContainer.ArrangeData() { Card = card, Cards = a_allCards, Parent = a_parent, Layout = a_layout, Duration = a_duration });
            yield return new WaitForSeconds(m_transitionTimes.CardSplitTime);
        }
    }

    /// <summary>
    /// With default times, the portal start effect plays 2.5 seconds (WormholeDelay 1.5 plus 1)
    /// before BeginWormholeTransition, and the callback fires only after that coroutine ends.
    /// </summary>
    IEnumerator TriggerWormhole(Action a_callback)
    {
        LightingManager.Instance.Preset_CaravanOff.TriggerOn();

        m_effectCard.TriggerEffect("combat_portal_start");
        // wait for effect card to arrive
        yield return new WaitForSeconds(m_transitionTimes.WormholeDelay);

        // give cards a bit of a shake
        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(UI3D.Instance.BeginWormholeTransition(MeshWormhole.Direction.In, UI3D.Instance.UICameraFade));

        if (a_callback != null) a_callback();
    }

    /// <summary>
    /// Closes the portal, swaps the card-table camera for the player camera, fades the wormhole out
    /// through the player camera, plays the entry camera, then starts the customisation animation.
    /// </summary>
    IEnumerator LevelTransition()
    {
        // Discard wormhole card
        m_effectCard.TriggerEffect("combat_portal_stop");

        LightingManager.Instance.Preset_CaravanOff.TriggerOff();

        // alert customisation helper to show customisation bits
        m_cardTable3DUICamera.gameObject.SetActive(false);
        // Applies the static Settings to the customisation scene before any of it is faded into
        // view.
        m_customisationHelper.SetupSceneCustomisation(Settings);

        CardCamera cardCamera = CardCamera.Instance;
        if (cardCamera)
        {
            cardCamera.Remove(m_enterCamera, 0f);
            cardCamera.UsePlayerCamera = true;
        }

        yield return StartCoroutine(UI3D.Instance.FadeMeshWormholeOut(PlayerCamera.Instance.CameraFadeComponent));

        SetupLevelEnvironment();

        // initialise a customisation front end camera
        var animatedCamera = UnityEngine.Object.Instantiate(m_animatedEntryCamera);

        // Parented under CustomisationManager at its local origin, so the entry animation is
        // placed relative to that object.
        animatedCamera.transform.SetParent(CustomisationManager.Instance.transform, false);

        animatedCamera.transform.localPosition = Vector3.zero;
        animatedCamera.transform.localRotation = Quaternion.identity;

        // Passes this state as the transition; here Skip is always false and CanProceed always
        // true.
        StartCoroutine(animatedCamera.Play(this));

        PlayerCamera.Instance.SetBlendFrom(animatedCamera);
        // Cuts instantly from the animated camera; the flag is turned off again after the blend so
        // later blends are not instant.
        PlayerCamera.Instance.InstantBlend = true;

        while (PlayerCamera.Instance.IsActiveCameraBlending)
        {
            yield return null;
        }

        PlayerCamera.Instance.InstantBlend = false;

        while (animatedCamera.IsAnimating)
        {
            yield return null;
        }

        // finally, animate customisation in
        m_customisationHelper.StartSceneCustomisation();
    }

    /// <summary>
    /// Loads TargetScene behind the wormhole, removes the card table, hides the origin's leftovers,
    /// activates the new scene and waits for caches and companions.
    /// </summary>
    IEnumerator LoadLevel()
    {
        Debug.Log("Load Level");
        // 17170 - Force all customisations on entry to ensure the castle is visible
        m_customisationHelper.CurrentCustomisationScene = TargetScene;

        var cardCamera = CardCamera.Instance;

        if (Origin == CustomisationOrigin.CardTable)
        {
            DeckManager.Instance.HidePlayerHand(false, false);

            yield return StartCoroutine(AnimateCardsIntoWormhole());
        }
        else if (Origin == CustomisationOrigin.ChallengeMap)
        {
            cardCamera.Add(cardCamera.ChallengeMapCamera);
            yield return StartCoroutine(AnimateCampfireCard());
        }

        // The load runs unawaited while the wormhole fades in; activation is allowed only
        // afterwards, and the loop below waits for IsLoaded.
        StartCoroutine(GenericSceneLoader.Instance.Load(TargetScene, true));

        yield return StartCoroutine(UI3D.Instance.FadeMeshWormholeIn());

        Debug.Log("Unload");

        GenericSceneLoader.Instance.AllowSceneActivation = true;
        while (!GenericSceneLoader.Instance.IsLoaded)
        {
            yield return null;
        }

        // The card table is unloaded only after the new scene has loaded.
        if (CardTableLoader.Instance.IsLoaded())
        {
            // destroy card table with a wormhole
            yield return CardTableLoader.Instance.UnLoad();
        }

        if (Origin == CustomisationOrigin.CardTable)
        {
            DeckManager.Instance.HideDecksAndSpreads(true);
        }
        else if (Origin == CustomisationOrigin.ChallengeMap)
        {
            if (Map.Instance != null && Map.Instance.PlayerCounter != null)
            {
                Map.Instance.PlayerCounter.Hide();
            }
        }

        var ui3D = UIModels.Instance;

        if (ui3D)
        {
            ui3D.Hide();
        }

        if (CaravanEnvironmentStateManager.Instance != null)
        {
            CaravanEnvironmentStateManager.Instance.gameObject.SetActive(false);
        }

        // Preloads start here, and LoadCompanion waits on them at the end.
        PreloadAssets();

        GenericSceneLoader.Instance.SetActiveScene(TargetScene);

        UISelection.TryClearHover(this);

        yield return StartCoroutine(Player.Instance.Customisation.WaitForCache());

        yield return StartCoroutine(LoadCompanion());
    }

    /// <summary>
    /// Does nothing when no CustomisationManager exists.
    /// </summary>
    void SetupLevelEnvironment()
    {
        Debug.Log("SetupLevelEnvironment");

        if (CustomisationManager.Instance != null) {
            EnvironmentStateManager mgr = CustomisationManager.Instance.CustomisationEnvironment;
            mgr.SetFirstState();
        }
    }

    /// <summary>
    /// From the card table it uses the delegate's list or else the player's companion if any. From
    /// the challenge map it uses deck companions of the four base types. Otherwise it leaves the
    /// list empty.
    /// </summary>
    void InitialiseCompanions()
    {
        m_companionCards = new List<CompanionCard>();
        if (Origin == CustomisationOrigin.CardTable)
        {
            if (GetCompanions != null)
            {
                m_companionCards.AddRange(GetCompanions());
                return;
            }
            else
            {
                CompanionCard companion = Player.Instance.CompanionCard;
                if (companion != null)
                {
                    m_companionCards.Add(companion);
                }
                return;
            }
        }
        else if(Origin == CustomisationOrigin.ChallengeMap)
        {
            // Combines the four companion flags into one mask for the filter below.
            var baseCompanions = CompanionType.Ariadne | CompanionType.Estrella | CompanionType.Malaclypse | CompanionType.Colbjorn;
            if ((Player.Instance != null) && (Player.Instance.DeckCardSet != null))
            {
                m_companionCards.AddRange(Player.Instance.DeckCardSet.Cards
                    .OfType<CompanionCard>()
                    .Where(c => c.ContainsCompanionType(baseCompanions))
                    .ToList());
                return;
            }
        }
    }

    /// <summary>
    /// Waits on each companion's first AI template in turn, skipping refs that test false.
    /// </summary>
    IEnumerator LoadCompanion()
    {
        if (m_companionCards.Count > 0)
        {
            foreach (CompanionCard card in m_companionCards)
            {
                AISpawner.Template[] templates = card.AISpawnerPrefab.Templates;
                if (templates.Length > 0)
                {
                    AIRef ai = templates[0].Ref;

                    if (ai)
                    {
                        yield return StartCoroutine(ai.WaitForPreload());
                    }
                }
            }
        }
    }

    void CompleteStartup()
    {
        // Runs whether or not the menu push succeeded.
        Game.Instance.SetActiveGameState<GameState_Customisation>();
    }

    public bool Skip => false;
    /// <summary>
    /// Counts frames against Time.time; with Skip always false it is a plain timed wait, so a
    /// 2-second wait starting at 10.0 ends on the first frame at or after 12.0.
    /// </summary>
    public IEnumerator WaitForSeconds(float a_time)
    {
        var startTime = Time.time;
        while (!Skip && Time.time - startTime < a_time)
        {
            yield return null;
        }
    }

    public bool CanProceed => true;

    /// <summary>
    /// Always reports Main; assignments are ignored.
    /// </summary>
    public SelectionCategory SelectionCategory
    {
        get => SelectionCategory.Main;
        set { }
    }
}
