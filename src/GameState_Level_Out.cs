/*
 * Runs the end-of-level sequence in two phases and then hands back to the card table. Startup
 * stops profiling, and outside dev runs it shows the end-run menu and reports success or failure
 * to the music and analytics. It then waits for the player's level-out action, awaits the static
 * OnCleanup hook and passes control through OnPostCleanup. OnPostCleanupComplete plays the
 * wormhole, unloads the environment scene, level scene and bundle, reloads the card table and
 * restores lights, decks and cameras. Complete runs when the queued stats are applied, fires
 * OnComplete and releases the vsync override that the second phase set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Fentera;
using Action = System.Action;
using Fentera.Graphics;
using Fentera.EnvironmentalStates;
using Fentera.Cameras;

public class GameState_Level_Out : GameState, ITransition, IEndRunGameState
{
    public delegate IEnumerator LevelOutDelegate();

    /// <summary>
    /// Signature for OnCleanup: the hook receives this state as an ITransition, so it can use this
    /// state's Skip and WaitForSeconds.
    /// </summary>
    public delegate IEnumerator OnCleanupDelegate(ITransition a_transition);

    public delegate void DealerDefeatedDelegate();

    public delegate void OnCompleteDelegate();

    /// <summary>
    /// Static hook that Startup runs as a coroutine once the player's level-out action is done, and
    /// waits for before moving on.
    /// </summary>
    public static OnCleanupDelegate OnCleanup { get; set; }

    /// <summary>
    /// Static hook that is given DoOnPostCleanupComplete as its continuation. The rest of the exit
    /// runs only when the hook invokes that callback. When the hook is unset, Startup calls the
    /// continuation itself.
    /// </summary>
    public static Action<Action> OnPostCleanup { get; set; }

    /// <summary>
    /// Invoked from Complete after the player's queued stats are applied, as the last step of the
    /// exit.
    /// </summary>
    public static OnCompleteDelegate OnComplete { get; set; }

    [SerializeField]
    private Menu m_defaultMenu;

    [SerializeField]
    private AudioListener m_cardTableAudioListener;

    [SerializeField]
    private Camera m_cardTable3DUICamera;

    [SerializeField]
    private Camera m_combat3DUICamera;

    /// <summary>
    /// GetEndRunMenu returns this menu for both Combat and Wounds deaths.
    /// </summary>
    [SerializeField]
    private EndRunMenu m_deathWoundsMenu;

    [SerializeField]
    private EndRunMenu m_forfeitMenu;

    /// <summary>
    /// The hooks are static and outlive this instance, so they are cleared here so that a later
    /// exit does not reach subscribers of a destroyed state.
    /// </summary>
    void OnDestroy()
    {
        OnCleanup = null;
        OnPostCleanup = null;
        OnComplete = null;
    }

    protected override void OnEnter()
    {
        Debug.Log("GameState_Level_Out.OnEnter");

        // The cursor stays disabled for the whole exit sequence, and OnExit turns it back on.
        UIInputManager.DisableCursor = true;
        StartCoroutine(Startup());
    }

    protected override void OnExit()
    {
        Debug.Log("GameState_Level_Out.OnExit");
        UIInputManager.DisableCursor = false;
    }

    /// <summary>
    /// First phase: analytics and the end menu, the wait for the player's out action, then the
    /// cleanup hooks.
    /// </summary>
    IEnumerator Startup()
    {
        if (PerformanceAnalytics.Instance) {
            PerformanceAnalytics.Instance.StopProfiling();
        }

        if (!Game.IsDevRun) {
            // Dev runs bypass this entire state; no need to show the menu.
            MenuManager menuManager = MenuManager.Instance;
            // Blocks until the end-menu coroutine finishes. That coroutine receives this state,
            // which implements IEndRunGameState.
            yield return StartCoroutine(menuManager.EndRunMenuManager.PushEndMenu(this));

            PlayerDeathType playerDeathType = Player.Instance.DeathType;
            // DeathType None means the player survived the level, so the music gets true and
            // analytics records a success; every other death type counts as a failure.
            EncounterMusicManager.Instance.PostCombat(playerDeathType == PlayerDeathType.None);

            if (playerDeathType == PlayerDeathType.None) {
                Analytics.PostCombatSuccess();
            }
            else {
                Analytics.PostCombatFailure();
            }
        }

        // Polls once per frame while the player's IActionLevelOut is still running. The loop ends
        // at once if there is no PlayerController or no such action.
        while (true) {
            PlayerController playerController = PlayerController.Instance;
            if (playerController != null) {
                var playerActor = playerController.GetComponent<Actor>();
                var playerOutAction = playerActor.GetRunningAction<IActionLevelOut>();
                if (playerOutAction != null && !playerOutAction.IsDone) {
                    yield return null;
                    continue;
                }
            }
            break;
        }

        if (OnCleanup != null)
        {
            yield return StartCoroutine(OnCleanup(this));
        }

        if (OnPostCleanup != null)
        {
            OnPostCleanup(DoOnPostCleanupComplete);
        }
        else
        {
            DoOnPostCleanupComplete();
        }
    }

    void DoOnPostCleanupComplete()
    {
        StartCoroutine(OnPostCleanupComplete());
    }

    /// <summary>
    /// Second phase, started only by the post-cleanup continuation. The wormhole covers the screen
    /// before the scenes change. The state scene is unloaded before the level scene, and the asset
    /// bundle is released only after its scene has finished unloading.
    /// </summary>
    IEnumerator OnPostCleanupComplete()
    {
        // Cleanup companions
        List<Companion> companions = CombatManager.Instance.Companions;
        for (int i = 0; i < companions.Count; ++i) {
            Companion companion = companions[i];
            companion.OnCleanup();
        }

        // Cleared again in Complete at the very end of the sequence.
        VsyncManager.SyncToRefreshOverrride = true; // Keep it snappy despite the plethora of animations going on here.
        
        DeckManager deckManager = DeckManager.Instance;

        Voice.Trigger voiceTrigger = Voice.Trigger.None;

        PlayerDeathType deathType = Player.Instance.DeathType;
        
        // Any death switches the wormhole to its dark style before it is shown.
        if (deathType != PlayerDeathType.None)
        {
            UI3D.Instance.Wormhole.SetStyle(MeshWormhole.WormholeStyle.Dark);
        }

        // This coroutine is not awaited, so the pre-wormhole mesh plays during the half-second
        // wait.
        StartCoroutine(UI3D.Instance.Wormhole.DisplayPreWormholeMesh());

        yield return new WaitForSeconds(0.5f);

        yield return StartCoroutine(UI3D.Instance.BeginWormholeTransition(MeshWormhole.Direction.Out, PlayerCamera.Instance.CameraFadeComponent));
        yield return UI3D.Instance.FadeMeshWormholeIn();

        if (CardCamera.Instance) {
            CardCamera.Instance.UsePlayerCamera = false;
        }

        yield return null;

        // This shouldn't be allowed to be null in the table
        if (!Game.IsDevRun && m_cardTableAudioListener != null) {
            m_combat3DUICamera.gameObject.SetActive(false);
            m_cardTable3DUICamera.gameObject.SetActive(true);
        }

        // Await state scene to be unloaded before unloading the level scene.
        AsyncOperation unloadStateSceneTask = EnvironmentStateManager.Instance.UnloadStateScene();
        if (unloadStateSceneTask != null) {
            yield return unloadStateSceneTask;
        }

        AsyncOperation unLoadSceneAsync = UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(LevelManager.Instance.LastLoadedSceneName);
        // Wait for the dungeon scene to finish unloading before releasing its asset bundle.

        while (!unLoadSceneAsync.isDone) {
            yield return null;
        }
        // The bundle is looked up through LastLoadedSceneAssetBundle, so LevelManager must still
        // describe the level that was just unloaded.
        AssetBundleManager.Instance.UnloadAssetBundle(LevelManager.Instance.LastLoadedSceneAssetBundle, false, true);
        yield return null;

        InputHintsUI.StopActiveHint();
        // Stops any vibration on every connected controller.
        foreach (InControl.InputDevice device in InControl.InputManager.Devices)
        {
            if (device != null)
            {
                device.StopVibration();
            }
        }
        // Load card table assets from last scene/level.
        IEnumerator loadCardTableRoutine = CardTableLoader.Instance.LoadRoutine();
        if (loadCardTableRoutine != null) {
            // The loader's enumerator is stepped by hand and each value is yielded again, so the
            // loading runs inside this coroutine instead of as a separate one.
            while (loadCardTableRoutine.MoveNext()) {
                yield return loadCardTableRoutine.Current;
            }
        }

        yield return null;

        Trap.LevelHasTraps = false; // Traps are reset here for now.
        // Brings the game back to normal speed for the card table.
        Game.Instance.TimeScale = 1.0f;

        // Immediately restore the card table lights.
        if (!Game.IsDevRun)
        {
            var default3DLights = UI3D.Instance.DefaultLights;
            var externalUI3DLights = UI3D.Instance.ActionLights;
            if (default3DLights != null) {
                default3DLights.gameObject.SetActive(true);
            }
            externalUI3DLights.gameObject.SetActive(false);
        }

        yield return null;

        var externalUIModel = UIModels.Instance;
        if (externalUIModel)
        {
            externalUIModel.Show();
        }

        deckManager.HideDecksAndSpreads(false);

        yield return null;

        // Reset dealer idle animation in case we lost anim specification
        Dealer.Instance.PlayAnimation(Dealer.Animation.Idle);

        yield return null;

        if (CaravanEnvironmentStateManager.Instance != null) {
            CaravanEnvironmentStateManager.Instance.Show();
        }

        if (!Game.IsDevRun) {
            LightingManager.Instance.Preset_CaravanOff.TriggerOff();

            // If the player survived, each encounter card refreshes its revealed look and is
            // arranged with duration 0 into the combat-intro layout; after a death the container
            // only repositions.
            if (deathType == PlayerDeathType.None) {
                for (int j = 0; j < deckManager.EncounterContainer.Cards.Count; ++j) {
                    Card card = deckManager.EncounterContainer.Cards[j];
                    EncounterCard encounterCard = card as EncounterCard;
                    if (encounterCard != null) {
                        encounterCard.UpdateRevealedAppearance();
                    }

                    // Do single card rearrange before CardCamera adds its card.
                    CardContainer.ArrangeData arrangeData = new CardContainer.ArrangeData();
                    arrangeData.Card = card;
                    arrangeData.Cards = deckManager.EncounterContainer.Cards;
                    arrangeData.Parent = deckManager.CombatIntroContainer.transform;
                    arrangeData.Layout = deckManager.CombatIntroContainer.Layout;
                    arrangeData.Duration = 0.0f;
                    CardContainer.ArrangeCard(arrangeData);
                }
            }
            else {
                // Do repositioning for encounter card
                deckManager.EncounterContainer.RepositionCards();
            }

            deckManager.FriendlyContainer.RepositionCards();
            deckManager.EnemyContainer.RepositionCards();
            deckManager.DisplayContainer.RepositionCards();
            deckManager.StatHand.ShowHand();
            deckManager.StatHand.Container.RepositionCards();
            deckManager.StatHand.RefreshStatHand();

            yield return null;

            // Spawner cards are returned from both combat containers one frame after the
            // repositioning.
            deckManager.ReturnSpawnerCards(DeckManager.Instance.EnemyContainer);
            deckManager.ReturnSpawnerCards(DeckManager.Instance.FriendlyContainer);
        }

        // Added here and removed after the wormhole fades out, so this camera frames the table
        // while it is revealed.
        CardCamera.Instance.Add(CardCamera.Instance.ExitCombatCamera, 0.0f);

        yield return null;

        if (!Game.IsDevRun) {
            // Do UI exit action and get ready.
            UI2D.Instance.UICamera.enabled = true;
            UI3D.Instance.UICamera.enabled = true;

            if (Voice.Instance != null && (voiceTrigger != Voice.Trigger.None)) {
                Voice.Instance.PostTrigger(voiceTrigger);
            }
        }

        // Clears the preload of every AIRef now that the level is gone.
        foreach (AIRef aiRef in AssetManager.Instance.AIRefs.Assets) {
            aiRef.ClearPreload();
        }

        yield return UI3D.Instance.FadeMeshWormholeOut(UI3D.Instance.UICameraFade, true);

        // Wait for CardTableCameras
        CardCamera.Instance.Remove(CardCamera.Instance.ExitCombatCamera, 2.0f, 0.0f);
        // Only a survived level plays the portal effect and dealer outro and starts a timed
        // reposition; the wait loop below also waits for that reposition to finish.
        if (deathType == PlayerDeathType.None) {
            Encounter.Instance.Card.TriggerEffect("exit_combat_portal");
            Dealer.Instance.PlayAnimation(Dealer.Animation.CombatOutro);
            deckManager.EncounterContainer.RepositionCards(1.5f, 0.5f);
        }

        // Wait for CardCamera to finish all the blend-outs
        while (CardCamera.Instance.IsActiveCameraBlending || deckManager.EncounterContainer.IsTransitioning()) {
            yield return null;
        }

        // Return to the default menu
        MenuManager menu_manager = MenuManager.Instance;
        // Goes back to the default menu only when no end-run menu is still showing.
        if (menu_manager.EndRunMenuManager.Current == null) {
            menu_manager.Pop(m_defaultMenu.Priority);
        }

        // Wait for player to finish applying stats.
        Player player = Player.Instance;
        // Stats leave combat mode first; ApplyQueuedStats is given Complete as the callback that
        // ends the sequence.
        player.SetStatsCombatMode(false);
        player.ApplyQueuedStats(Complete);
    }

    /// <summary>
    /// Final step: notifies OnComplete, then lifts the vsync override set in OnPostCleanupComplete.
    /// </summary>
    void Complete()
    {
        if (OnComplete != null) {
            OnComplete();
        }
        VsyncManager.SyncToRefreshOverrride = false; // Allow screen tearing again (for performance)
    }

    //--------------------------------------------------------------------------
    // ITransition Implementation
    //--------------------------------------------------------------------------
    public bool Skip
    {
        // Always false, so this state's WaitForSeconds always runs for the full time.
        get { return false; }
    }

    /// <summary>
    /// Waits one frame at a time in scaled Time.time until a_time has passed or Skip turns true;
    /// for example, a_time 0.5 ends after half a second of game time.
    /// </summary>
    public IEnumerator WaitForSeconds(float a_time)
    {
        float start_time = Time.time;
        while (!Skip && ((Time.time - start_time) < a_time)) {
            yield return null;
        }
    }

    public bool CanProceed
    {
        get { return true; }
    }

    public Menu DefaultMenu
    {
        get { return m_defaultMenu; }
    }

    //--------------------------------------------------------------------------
    // IEndRunGameState imp
    //--------------------------------------------------------------------------
    public EndRunMenu GetEndRunMenu() {
        // Combat and Wounds deaths share the wounds menu, Forfeit has its own menu, and None or
        // any other type returns null.
        switch (Player.Instance.DeathType) {
            default:
                return null;
            case PlayerDeathType.Combat:
                return m_deathWoundsMenu;
            case PlayerDeathType.Wounds:
                return m_deathWoundsMenu;
            case PlayerDeathType.Forfeit:
                return m_forfeitMenu;
        }
    }
}
