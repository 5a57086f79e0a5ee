/*
 * Moves the game from the card table into a boss battle level and hands control to combat. OnEnter
 * starts Startup, which pushes the boss menu, runs LoadLevel and then asks the boss battle helper
 * to build the level; its callback spawns the player and runs LevelTransition before entering
 * combat. LoadLevel fades and unloads the card table, loads the boss scene and the player
 * controller asynchronously, creates level singletons and equips the player from the helper's
 * cards. The m_startSpawn flag is false from just before loading until the end of LevelTransition
 * and is exposed through StartSpawn, so spawning is held back until the intro is over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fentera;
using UnityEngine;
using UnityEngine.SceneManagement;
using Fentera.Cameras;
using Fentera.Environment;
using Fentera.EnvironmentalStates;
using Fentera.Graphics;
using Fentera.PostProcess;

public class GameState_BossBattle_In : GameState, ITransition, IUISelectionObject, ISpawnDelay
{
    [SerializeField] private Menu m_bossMenu;
    [SerializeField] private Menu m_playMenu;

    /// <summary>
    /// Builds the level, supplies the music config and starts combat once the transition finishes.
    /// </summary>
    [SerializeField] private BossBattleHelper m_bossBattleHelper;

    [SerializeField] private Scene m_bossBattleScene;
    [SerializeField] private AudioListener m_cardTableAudioListener;
    [SerializeField] private Camera m_cardTable3DUICamera;
    [SerializeField] private Camera m_combat3DUICamera;

    [SerializeField] private DummyData m_dummyData;

    [SerializeField] private Transition m_loadingIconTransition;

    // Events
    public delegate List<CompanionCard> CompanionDelegate();

    protected override void OnEnter()
    {
        Debug.Log("GameState_BossBattle_In.OnEnter");

        // Restored in OnExit, so the cursor stays hidden for the whole time this state is active.
        UIInputManager.DisableCursor = true;

        StartCoroutine(Startup());
    }

    protected override void OnExit()
    {
        Debug.Log("GameState_BossBattle_In.OnExit");
        UIInputManager.DisableCursor = false;
    }

    private IEnumerator Startup()
    {
        // Hide the Player
        Player.Instance.SetStatsCombatMode(true);

        // Hide deck builder which hasn't been removed by the level change
        DeckBuilder.Instance.gameObject.SetActive(false);

        // Push returns false while the menu manager cannot accept the menu yet, so it is retried
        // once per frame until it succeeds.
        while (!MenuManager.Instance.Push(m_bossMenu))
            yield return null;

        // The Spawn system makes sure nothing is loaded until the player actually spawns in level
        // this visually manifests itself as entities being invisible.
        // Turn this off if we want anything to be visible while loading.
        m_startSpawn = false;

        yield return StartCoroutine(LoadLevel());

        // Makes the camera cut straight to its first target in the new level instead of easing
        // from its old position.
        PlayerCamera.Instance.InstantBlend = true;

        // InitLevel continues asynchronously and calls OnCombatEncounterInit when it is done.
        m_bossBattleHelper.InitLevel(OnCombatEncounterInit);
    }

    private void OnCombatEncounterInit()
    {
        StartCoroutine(PostCombatInit());
    }

    private IEnumerator PostCombatInit()
    {
        Actor player = PlayerController.Instance.GetComponent<Actor>();
        // The spawn stimulus starts the ActionSpawn that LevelTransition_Player waits for.
        player.PostStimulus(new StimulusSpawn());

        yield return StartCoroutine(LevelTransition());

        m_bossBattleHelper.EnterCombat();
    }

    private IEnumerator LevelTransition()
    {
        PlayerCamera playerCamera = PlayerCamera.Instance;

        BossBattleManager bossBattleManager = BossBattleManager.Instance;

        LightingManager.Instance.Preset_CaravanOff.TriggerOff();
        // A zero duration turns the player camera black at once, hiding the level while the intro
        // camera is set up.
        playerCamera.CameraFadeComponent.FadeToColor(Color.black, 0f);
        m_cardTable3DUICamera.GetComponent<CameraFade>().ClearFade();
        m_cardTable3DUICamera.gameObject.SetActive(false);

        var myGroup = GetComponent<UISelectableGroup>();
        // Locking the group keeps UI selection from moving during the transition; it is unlocked
        // near the end of this method.
        if (UISelection.TrySetGroup(myGroup))
        {
            UISelection.LockGroup(myGroup);
        }

        // The manager must finish Init before its intro camera, caravan switch and effects are
        // used below.
        yield return StartCoroutine(bossBattleManager.Init());

        EnvironmentStateManager.Instance.SetFirstState();
        EncounterMusicManager.Instance.LoadMusic(m_bossBattleHelper.MusicConfig);

        // The intro camera is placed exactly on its parent by parenting without keeping world
        // position and zeroing its local position and rotation.
        var cam = Instantiate(bossBattleManager.IntroCamera);
        cam.transform.SetParent(bossBattleManager.IntroCameraParent, false);
        cam.transform.localPosition = Vector3.zero;
        cam.transform.localRotation = Quaternion.identity;

        bossBattleManager.StartCaravanSwitch();

        // Not awaited; the intro plays alongside the steps below, and the later IsAnimating loop
        // waits for it to end. This state is passed in, so Skip and WaitForSeconds are available
        // to it.
        StartCoroutine(cam.Play(this));

        // The player camera starts from the intro camera's view and, with InstantBlend, snaps to
        // it.
        playerCamera.SetBlendFrom(cam);
        playerCamera.InstantBlend = true;

        yield return StartCoroutine(LevelTransition_Player());

        bossBattleManager.TriggerEffect("caravan_out_start");
        m_loadingIconTransition.SetAutoHide(false);

        const float fadeTime = 1f;

        // Fades in from black over fadeTime seconds; the loop waits the same time by comparing
        // Time.time against the end time.
        float endTime = Time.time + fadeTime;
        playerCamera.CameraFadeComponent.FadeOut(fadeTime);
        while (Time.time < endTime)
            yield return null;

        playerCamera.InstantBlend = false;

        // The previous ease duration is kept on the manager before it is replaced by 0.5 seconds.
        bossBattleManager.OldCameraEaseDuration = playerCamera.EaseDuration;
        playerCamera.EaseDuration = 0.5f;

        while (cam.IsAnimating)
            yield return null;

        // Pop Menu off stack
        while (!MenuManager.Instance.Pop())
            yield return null;

        // The play menu replaces the boss menu only after the intro camera has finished.
        while (!MenuManager.Instance.Push(m_playMenu))
            yield return null;

        playerCamera.FocalPointTransformOverride = null;

        // StartSpawn now reports true, so entities held back during loading can spawn.
        m_startSpawn = true;

        TransitionOnlyGeometry.SetActive(false);

        CombatEncounter.Instance.AllowInput = true;

        UISelection.UnlockGroup(myGroup);
        UISelection.TryClearHover(myGroup);

        UISelection.BlockSelection(this);
    }

    private IEnumerator LevelTransition_Player()
    {
        Actor player = PlayerController.Instance.GetComponent<Actor>();
        ActionSpawn playerSpawn;

        // The ActionSpawn may start some frames after the stimulus, so this polls each frame until
        // it is running.
        while (player.GetRunningAction<ActionSpawn>() == null)
            yield return null;

        playerSpawn = player.GetRunningAction<ActionSpawn>();

        playerSpawn.SpawnAll();
        yield return null;
    }

    private IEnumerator LoadLevel()
    {
        // Turned back off at the end of LoadLevel, so the override covers only the loading steps.
        VsyncManager.SyncToRefreshOverrride = true;

        CombatEffect.CanProcess = true;

        // disable card rendering
        CardCamera cardCam = CardCamera.Instance;
        CardCamera.Instance.Add(CardCamera.Instance.ChallengeMapCamera);

        const float fadeTime = 1f;

        float endTime = Time.time + fadeTime;

        // The card table view fades to black over one second, and the loop waits out that second
        // before the table is unloaded.
        m_cardTable3DUICamera.GetComponent<CameraFade>().FadeToColor(Color.black, fadeTime);

        while (Time.time < endTime)
            yield return null;

        yield return CardTableLoader.Instance.UnLoad(false);

        // The player controller load starts here so it runs while the scene loads; it is awaited
        // further down.
        AssetBundleLoadAssetOperation playerLoadOperation =
            Player.Instance.LoadPlayerControllerAsync();

        UnityEngine.Resources.UnloadUnusedAssets();
        AssetBundleLoadLevelOperation levelOp =
            LevelManager.Instance.PreLoadLevelAsync(m_bossBattleScene, true);

        var uiModels = UIModels.Instance;
        if (uiModels)
            uiModels.Hide();

        if (CaravanEnvironmentStateManager.Instance != null)
            CaravanEnvironmentStateManager.Instance.gameObject.SetActive(false);

        // When levelOp is null, the yield below just waits one frame.
        if (levelOp != null)
            levelOp.AllowSceneActivation = true;

        yield return levelOp;

        // Set the loaded scene active manually
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            UnityEngine.SceneManagement.Scene scene = SceneManager.GetSceneAt(i);

            if (scene.name == LevelManager.Instance.LastLoadedSceneName)
            {
                SceneManager.SetActiveScene(scene);
                break;
            }
        }

        UISelection.TryClearHover(this);

        var lightGroup = UI3D.Instance.DefaultLights;
        var actionLightGroup = UI3D.Instance.ActionLights;
        actionLightGroup.gameObject.SetActive(true);
        if (lightGroup != null)
            lightGroup.gameObject.SetActive(false);

        if (m_cardTableAudioListener != null)
        {
            m_cardTable3DUICamera.gameObject.SetActive(false);
            m_combat3DUICamera.gameObject.SetActive(true);
        }

        // Instantiate player now that scene is loaded
        Player.Instance.InstantiatePlayerCamera();

        if (CardCamera.Instance)
        {
            CardCamera.Instance.UsePlayerCamera = true;
        }

        // Fade so the environment appears consistent with the player coming out of the caravan
        PlayerCamera.Instance.CameraFadeComponent.FadeToColor(Color.black, 0);
        // Single-frame yields separate the fade, singleton creation and additive loading steps.
        yield return null;

        var levelSettings = LevelManager.Instance.CurrentLevel.LevelSettings;
        levelSettings.InstantiateSingletons();
        levelSettings.InstantiateGlobalSingletons();
        yield return null;

        levelSettings.LoadAdditiveLevels();
        yield return null;

        // Equip Player
        var player = Player.Instance;
        var bossBattleHelper = BossBattleHelper.Instance;

        // Reset cards
        List<EquipmentCard> cards = bossBattleHelper.Cards;
        // Scratch data is cleared first so the Equip calls below fill it from clean state.
        for (int i = 0; i < cards.Count; ++i)
        {
            cards[i].ClearScratchData();
        }

        // Set scratch to proper data, also sets inventory
        Inventory.Equip(player.InventoryData, bossBattleHelper.Weapon2H);
        Inventory.Equip(player.InventoryData, bossBattleHelper.Armour);
        Inventory.Equip(player.InventoryData, bossBattleHelper.Helm);
        Inventory.Equip(player.InventoryData, bossBattleHelper.Artifact);
        player.Customisation.OnBossBattleDummyEquip();

        yield return playerLoadOperation;

        // The loaded asset's PlayerController is instantiated only after the customisation cache
        // is ready.
        PlayerController playerController = playerLoadOperation.GetAsset<GameObject>().GetComponent<PlayerController>();
        yield return StartCoroutine(Player.Instance.Customisation.WaitForCache());

        Player.Instance.InstantiatePlayerController(playerController);

        VsyncManager.SyncToRefreshOverrride = false;
    }

    /// <summary>
    /// Returns without change when no CustomisationManager exists.
    /// </summary>
    private void SetupLevelEnvironment()
    {
        Debug.Log("SetupLevelEnvironment");
        if (CustomisationManager.Instance == null)
        {
            return;
        }

        var stateManager = CustomisationManager.Instance.CustomisationEnvironment;
        stateManager.SetFirstState();
    }

    public bool Skip
    {
        // Controlled by a debug cheat; when true, WaitForSeconds returns immediately.
        get { return DebugMenu_Cheats.SkipKallasCaravanOutCamera; }
    }

    /// <summary>
    /// Ends when a_time seconds have passed or Skip becomes true; for example, with a_time 2 and
    /// Skip turned on after 0.5 seconds, it ends at 0.5 seconds.
    /// </summary>
    public IEnumerator WaitForSeconds(float a_time)
    {
        float startTime = Time.time;
        while (Skip == false && Time.time - startTime < a_time)
            yield return null;
    }

    public bool CanProceed { get { return true; } }
    /// <summary>
    /// The setter ignores its value, so the category is always Main.
    /// </summary>
    public SelectionCategory SelectionCategory
    {
        get { return global::SelectionCategory.Main; }
        set { }
    }

    #region state data
    [Serializable]
    public struct DummyData
    {
        public Weapon.Data weapon;
        public Shield.Data shield;
        public Armour.Data armour;
        public Helm.Data helm;
        public Artifact.Data artifact;
    }

    #endregion

    #region ISpawnDelay

    private bool m_startSpawn;

    public bool StartSpawn { get { return m_startSpawn; } }
    /// <summary>
    /// Always true, so showcase spawns are not delayed by this state.
    /// </summary>
    public bool StartShowCaseSpawn { get { return true; } }

    #endregion
}
