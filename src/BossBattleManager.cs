/*
 * Runs a wave-based boss encounter against Kallas, with a dealer ally and the player's companions.
 * Init, a coroutine, must finish first: it loads both stance setups, builds a hidden card swarm
 * and creates the boss, dealer and companion spawners, whose callbacks fill m_bossAI, m_dealerAI
 * and m_spawnedCompanions. The level trigger "stairs" starts the cathedral intro, which calls
 * Trigger to spawn wave 0. After that the loop is: every enemy dies, then WaveDefeated, then
 * external calls for the boss stage and finisher, then BossStageFinished schedules the next
 * Trigger. m_waveIndex is shared by all of these and is incremented as each wave spawns, so
 * m_waveIndex >= m_waves.Length means the last wave is under way and the next finisher leads into
 * the ending. BlockForfeit is a counter raised by each cinematic or cleanup coroutine while it
 * runs.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

using Fentera;
using Fentera.Data;
using Fentera.Cameras;
using Fentera.EnvironmentalStates;
using Fentera.PostProcess;
using Sapphire.PostProcess;

/// <summary>
/// Level triggers arrive through OnTrigger, and the single live instance is published through
/// Instance. As an ITransition, this object is passed as the transition argument to every
/// AnimatedCamera.Play call in this class.
/// </summary>
public class BossBattleManager : LevelTriggerable, ITransition
{
    // ================================================================================================================
    // Inspector
    // ================================================================================================================

    [Serializable]
    public class Placements
    {
        /// <summary>
        /// Only its position is used: PlayCathedralIntro warps the player here once the companions
        /// are in the arena.
        /// </summary>
        public Transform player;

        /// <summary>
        /// Read only through the BossThrone property; nothing in this class moves anything to it.
        /// </summary>
        public Transform bossThrone;
        public Transform bossJumpIn;
        public Transform bossJumpOut;
        public Transform dealerTeleportIn;
        
        /// <summary>
        /// Parent of every AnimatedCamera this class instantiates. BossProneFinisherBegin moves and
        /// turns it before each finisher, so camera animations play relative to where the fight is.
        /// </summary>
        public Transform animatedCameraParent;
        /// <summary>
        /// Spots and camera for the final finisher, used by PositionActorsForFinisher and
        /// BossProneFinisherBegin.
        /// </summary>
        public LastFinisher lastFinisher;
        /// <summary>
        /// badEnding or goodEnding is chosen by m_goodEnding in both PositionActorsForEnding and
        /// EndBossFight.
        /// </summary>
        public EndingPlacements badEnding;
        public EndingPlacements goodEnding;
        /// <summary>
        /// Posed stair objects, one per companion. CompanionStimulusBossStairs hides all of them
        /// and then re-enables the one for each companion that spawned, moving that AI onto it.
        /// </summary>
        public CompanionStairs companionStairs;
        /// <summary>
        /// Shown for every companion and then hidden for each one that spawned, so only absent
        /// companions keep their marker.
        /// </summary>
        public CompanionStairs companionStairsMissing;
        /// <summary>
        /// Spots the companions are moved to when the intro hands over to combat.
        /// </summary>
        public ArenaPositions arena;
    }
    [Serializable]
    public class ArenaPositions
    {
        public Transform ariadne;
        public Transform colbjorn;
        public Transform estrella;
        public Transform malaclypse;
    }
    [Serializable]
    public class CompanionStairs
    {
        public Transform ariadne;
        public Transform colbjorn;
        public Transform estrella;
        public Transform malaclypse;
    }
    [Serializable]
    public class LastFinisher
    {
        /// <summary>
        /// Prefab instantiated by PlayFinisherCamera when the last wave's finisher plays.
        /// </summary>
        public AnimatedCamera animatedCamera;

        public Transform player;
        public Transform kallas;
        public Transform dealer;

        public Transform ariadne;
        public Transform colbjorn;
        public Transform estrella;
        public Transform malaclypse;
    }
    [Serializable]
    public class EndingPlacements
    {
        /// <summary>
        /// Prefab instantiated under animatedCameraParent by PlayEnding.
        /// </summary>
        public AnimatedCamera animatedCamera;

        public Transform dealer;
        public Transform cards;

        public Transform ariadne;
        public Transform colbjorn;
        public Transform estrella;
        public Transform malaclypse;

        public Transform player;

        /// <summary>
        /// Optional; PositionActorsForEnding activates it only when it is assigned.
        /// </summary>
        public Transform lights;
    }
    [Serializable]
    public class WaveSpawn
    {
        /// <summary>
        /// Copied into m_finisherCameraLeft/Right by Trigger. BossProneFinisherBegin plays one of
        /// them depending on which side the main camera is looking from.
        /// </summary>
        public AnimatedCamera finisherCameraLeft;
        public AnimatedCamera finisherCameraRight;

        /// <summary>
        /// Spawned on the Enemy team when Trigger starts this wave. Entries with a null spawner are
        /// skipped.
        /// </summary>
        public SpawnData[] enemies;
        /// <summary>
        /// Read only by SpawnCompanions, which runs from Init while m_waveIndex is still 0, so only
        /// the first wave's list ever spawns companions.
        /// </summary>
        public CompanionSpawn[] companions;
    }
    [Serializable]
    public class CompanionSpawn
    {
        public SpawnData spawn;
        /// <summary>
        /// A null or IsNull link always spawns the companion. Otherwise the card id must be among
        /// the player's deck companion cards.
        /// </summary>
        public CardLink requiredCard;
    }
    [Serializable]
    public class SpawnData
    {
        public AISpawner spawner;
        public Transform transform;

        /// <summary>
        /// Copied onto the created AISpawner's Brimstone flag.
        /// </summary>
        public bool brimstone;
    }
    [Serializable]
    public class PhaseTransitionData
    {
        /// <summary>
        /// ChangeCameraPhase lerps each radius from its wave value (lerp 0) to its boss value (lerp
        /// 1).
        /// </summary>
        public CameraRadiusPhaseData wave;
        public CameraRadiusPhaseData boss;
        /// <summary>
        /// Each pivot is lerped between its waveConfig and bossConfig. Init deactivates both config
        /// objects, so they act only as data.
        /// </summary>
        public CameraPivotPhaseData[] pivots;

        /// <summary>
        /// HDR colour used as the post-process overlay while the lighting switches between Day and
        /// Night.
        /// </summary>
        [ColorUsage(true, true, 0.0f, 8.0f, 0.125f, 3.0f)]
        public Color tintColor = Color.white;
        /// <summary>
        /// Peak overlay contribution. The transitions ramp from 0 up to this value and back down to
        /// 0.
        /// </summary>
        public float tintContribution = 0.6f;
        /// <summary>
        /// Duration of EnterNightPhase's tint ramp-up, while outDuration is the ramp-down in
        /// LeaveNightPhase. Awake clamps both to at least 0.001 because they are divisors.
        /// </summary>
        public float inDuration = 0.5f;
        public float outDuration = 0.5f;
        /// <summary>
        /// Seconds for ChangeCameraPhase to travel end to end. Unlike the in and out durations,
        /// Awake does not clamp it.
        /// </summary>
        public float cameraLerpDuration = 1.0f;
    }
    [Serializable]
    public class CameraRadiusPhaseData
    {
        public float playerCamRadius = 0.5f;
        public float kallasCamRadius = 0.5f;
    }
    [Serializable]
    public class CameraPivotPhaseData
    {
        public CameraPivot pivot;

        public CameraPivot bossConfig;
        public CameraPivot waveConfig;
    }
    [Serializable]
    public class IntroSequenceData
    {
        /// <summary>
        /// Exposed through IntroCamera; this class never plays it.
        /// </summary>
        public AnimatedCamera caravanOutCamera;
        /// <summary>
        /// Played by PlayCathedralIntro when the "stairs" trigger fires.
        /// </summary>
        public AnimatedCamera cathedralIntroCamera;

        /// <summary>
        /// DoCaravanSwitch hides the interior and shows the exterior caravanSwitchTime seconds
        /// after StartCaravanSwitch is called.
        /// </summary>
        public Transform caravanInterior;
        public Transform caravanExterior;
        public float caravanSwitchTime;
        /// <summary>
        /// Seconds after the intro camera starts before wave 0 spawns and the companions are moved
        /// to the arena, while the camera animation may still be running.
        /// </summary>
        public float cathedralCombatTime = 10.5f;
    }
    [Serializable]
    public class WorldDarkenData
    {
        /// <summary>
        /// Target intensity passed to WorldDarken.FadeIn when the night phase begins.
        /// </summary>
        public float fadeIntensity;

        /// <summary>
        /// Settings for the WorldDarkenLights this class adds. The player's light is added in Init,
        /// Kallas's and the dealer's when they spawn, and outro's on the camera parent at the last
        /// finisher.
        /// </summary>
        public WorldDarkenLightData kallas;
        public WorldDarkenLightData dealer;
        public WorldDarkenLightData player;
        public WorldDarkenLightData outro;
    }
    [Serializable]
    public class WorldDarkenLightData
    {
        public float radius = 5.0f;
        [Range(0.01f, 10.0f)]
        public float exponent = 4.0f;
        [Range(0.0f, 1.0f)]
        public float strength = 1.0f;
    }
    [Serializable]
    public class CardSwarmData
    {
        /// <summary>
        /// Prefabs are used round-robin: card i takes pool[i % length], so 60 cards with 4 prefabs
        /// give 15 of each. The pool must be non-empty whenever numCards &gt; 0.
        /// </summary>
        public GameObject[] cardSwarmPool;
        public int numCards = 60;
        /// <summary>
        /// Receives the card list in Init and stays inactive until EnableCardSwarm.
        /// </summary>
        public CardParticleManagerBossBattle manager;
        /// <summary>
        /// Delay in seconds, counted from PositionActorsForEnding, before SendCardSwarmToTarget
        /// runs for the good ending. badEndDealToDealerTime is the same delay for the bad ending.
        /// </summary>
        public float goodEndDealToPlayerTime = 10;
        public float badEndDealToDealerTime = 10;
    }

    [SerializeField]
    WaveSpawn[] m_waves;
    [SerializeField]
    SpawnData m_bossSpawner;
    [SerializeField]
    SpawnData m_dealerSpawner;

    [SerializeField]
    Placements m_placements;
    [SerializeField]
    CardSwarmData m_cardSwarmData;
    [SerializeField]
    PhaseTransitionData m_phaseTransitionData;
    [SerializeField]
    WorldDarkenData m_worldDarkenData;
    [SerializeField]
    IntroSequenceData m_introData;
    
    [SerializeField]
    SoundSet m_kallasFinisherMusic;
    [SerializeField]
    SoundSet m_goodEndMusic;
    [SerializeField]
    SoundSet m_badEndMusic;

    [SerializeField]
    EffectSet m_effectSet;

    // ================================================================================================================
    // Members
    // ================================================================================================================

    public enum State
    {
        /// <summary>
        /// No wave running: before the first Trigger, after the waves run out, and after the last
        /// finisher.
        /// </summary>
        None,
        /// <summary>
        /// Minions are alive, or the game is between a finisher and the next wave.
        /// </summary>
        FightWave,
        /// <summary>
        /// Set by WaveDefeated once every enemy of the wave is down.
        /// </summary>
        FightBoss,
        /// <summary>
        /// Set by BossStageFightWon. BossProneFinisherBegin only plays a finisher camera in this
        /// state.
        /// </summary>
        FinishBoss,

        Invalid = 1000
    }

    /// <summary>
    /// Assigned in Awake and cleared in OnDestroy only if it still points at this object.
    /// </summary>
    public static BossBattleManager Instance;

    /// <summary>
    /// Companion cards from the player's deck. Dev runs use an empty list, so only companions
    /// without a required card spawn there.
    /// </summary>
    List<CompanionCard> m_companionCards;
    /// <summary>
    /// Index of the next wave to spawn. Trigger increments it after spawning, so while wave n
    /// (0-based) runs it equals n+1. With 3 waves, the value 3 marks the last wave, which is what
    /// IsLastFinisher tests.
    /// </summary>
    int m_waveIndex;
    /// <summary>
    /// Destroyable on the player controller, set in Init.
    /// </summary>
    Destroyable m_player;
    State m_state;
    /// <summary>
    /// May be null; both night-phase coroutines then exit at once.
    /// </summary>
    HoFUberPostProcessing m_phasePostEffect;
    /// <summary>
    /// The running EnterNightPhase or LeaveNightPhase. StopPhaseTransition stops it before another
    /// starts so two never drive the overlay at once, and each coroutine clears it when it
    /// finishes.
    /// </summary>
    Coroutine m_phaseCoroutine;
    AnimatedCamera m_finisherCameraLeft;
    AnimatedCamera m_finisherCameraRight;
    /// <summary>
    /// Set by the spawn callbacks. Many methods dereference m_bossAI and m_dealerAI, so they rely
    /// on those spawns having already happened.
    /// </summary>
    AI m_bossAI;
    AI m_dealerAI;
    /// <summary>
    /// Decided in SpawnCompanions on wave 0 and read by every ending branch.
    /// </summary>
    bool m_goodEnding;
    bool m_kallasLeaptDown;
    Model m_model;
    /// <summary>
    /// Intro camera coroutine, which PlayCathedralIntro yields on to wait for the camera.
    /// </summary>
    Coroutine m_cameraCoroutine;
    /// <summary>
    /// Loop of dealer flavour lines during the boss phase; restarted by LeaveInvinciblePhase and
    /// stopped by BossStageFightWon.
    /// </summary>
    Coroutine m_voiceCoroutine;
    /// <summary>
    /// Makes the stairs setup run once, even though every companion spawn schedules a call to it.
    /// </summary>
    bool m_companionsOnStairs;
    /// <summary>
    /// Enemies of the current wave still waiting for cleanup, including ones reanimated after
    /// dying.
    /// </summary>
    List<Destroyable> m_spawnedEnemies = new List<Destroyable>();
    /// <summary>
    /// Enemies still alive. When this list empties, the wave ends.
    /// </summary>
    List<Destroyable> m_activeSpawnedEnemies = new List<Destroyable>();
    /// <summary>
    /// Boss, dealer and companion spawners, from which OnDestroy unsubscribes the HUD handler. Wave
    /// enemy spawners are not stored here.
    /// </summary>
    List<AISpawner> m_spawners = new List<AISpawner>();
    List<AI> m_spawnedCompanions = new List<AI>();
    /// <summary>
    /// A value of -1 means the camera ease was never captured, and OnDestroy restores it only when
    /// the value is &gt;= 0, that is once Init has got past waiting for PlayerCamera.
    /// </summary>
    float m_oldCameraEaseDuration = -1.0f;
    /// <summary>
    /// Keyed by Handedness and filled in Init for OneHanded and DualWielding only. Stance switches
    /// index this map and m_playerCombats with the new weapon's handedness.
    /// </summary>
    Dictionary<Handedness, RuntimeAnimatorController> m_playerControllers = new Dictionary<Handedness, RuntimeAnimatorController>();
    Dictionary<Handedness, PlayerCombat> m_playerCombats = new Dictionary<Handedness, PlayerCombat>();
    /// <summary>
    /// Lights enabled and disabled together by the night-phase coroutines. The outro light on the
    /// camera parent is not in this list.
    /// </summary>
    List<WorldDarkenLight> m_darkenLights = new List<WorldDarkenLight>();
    /// <summary>
    /// Pre-made swarm cards, inactive until the ending.
    /// </summary>
    List<GameObject> m_cardSwarm = new List<GameObject>();

    public State CurrentState { get { return m_state; } }

    public AnimatedCamera IntroCamera { get { return m_introData.caravanOutCamera; } }
    public Transform IntroCameraParent { get { return m_placements.animatedCameraParent; } }

    public Transform BossThrone { get { return m_placements.bossThrone; } }
    public Transform BossJumpIn { get { return m_placements.bossJumpIn; } }
    public Transform BossJumpOut { get { return m_placements.bossJumpOut; } }
    public Transform DealerTeleportIn { get { return m_placements.dealerTeleportIn; } }
    public bool KallasLeaptDown { get { return m_kallasLeaptDown; } }

    /// <summary>
    /// Separate from m_oldCameraEaseDuration and not set within this class. PlayCathedralIntro
    /// applies it as the camera ease when the intro starts.
    /// </summary>
    public float OldCameraEaseDuration { get; set; }

    /// <summary>
    /// Counter: each protected coroutine adds 1 on entry and subtracts 1 at its end, so any value
    /// above 0 means at least one of them is running. A coroutine stopped before its end would
    /// leave the count raised.
    /// </summary>
    public int BlockForfeit { get; private set; }

    /// <summary>
    /// Yields lazily, for each wave, its enemy spawners and then its companion spawners, followed
    /// by the boss and the dealer. Null entries are yielded too. Two waves of 3 enemies and 1
    /// companion give 10 items.
    /// </summary>
    public IEnumerable<AISpawner> AllSpawners
    {
        get
        {
            for (int i = 0; i < m_waves.Length; i++)
            {
                WaveSpawn waveSpawn = m_waves[i];
                SpawnData[] waveEnemies = waveSpawn.enemies;

                for (int j = 0; j < waveEnemies.Length; ++j)
                {
                    SpawnData waveEnemy = waveEnemies[j];
                    yield return waveEnemy.spawner;
                }

                CompanionSpawn[] waveCompanions = waveSpawn.companions;
                for (int j = 0; j < waveCompanions.Length; ++j)
                {
                    CompanionSpawn waveCompanion = waveCompanions[j];
                    yield return waveCompanion.spawn.spawner;
                }
            }

            yield return m_bossSpawner.spawner;
            yield return m_dealerSpawner.spawner;
        }
    }

    // ================================================================================================================
    // Behaviour
    // ================================================================================================================

    void Awake()
    {
        Instance = this;
        m_state = State.None;

        // Clamp duration times to prevent singularity.
        m_phaseTransitionData.inDuration = Mathf.Max(m_phaseTransitionData.inDuration, 0.001f);
        m_phaseTransitionData.outDuration = Mathf.Max(m_phaseTransitionData.outDuration, 0.001f);
    }

    /// <summary>
    /// Must complete before the fight starts, because the other methods depend on the players,
    /// spawners and AIs it sets up. It waits first for AssetBundleManager and later for AIManager,
    /// Player and PlayerCamera, since the calls after each wait use them.
    /// </summary>
    public IEnumerator Init()
    {
        while (AssetBundleManager.Instance == null)
        {
            yield return null;
        }

        m_model = GetComponent<Model>();

        m_effectSet.Init();
        m_playerControllers.Clear();
        Player player = Player.Instance;
        PlayerController playerController = player.PlayerController;
        // Both animator controllers are loaded up front, so a stance switch only has to swap the
        // reference.
        m_playerControllers.Add(Handedness.OneHanded, player.Customisation.GenderSet.LoadAnimatorController(Handedness.OneHanded));
        m_playerControllers.Add(Handedness.DualWielding, player.Customisation.GenderSet.LoadAnimatorController(Handedness.DualWielding));

        // One PlayerCombat per stance is created on the player controller.
        // PlayerFinisherStageTransition later hands the matching one to ReplacePlayerCombat.
        m_playerCombats.Add(Handedness.OneHanded, PlayerCombat.Create(playerController.GetPlayerCombatPrefab(Handedness.OneHanded), playerController.transform));
        m_playerCombats.Add(Handedness.DualWielding, PlayerCombat.Create(playerController.GetPlayerCombatPrefab(Handedness.DualWielding), playerController.transform));
        
        // Card swarm manager.
        m_cardSwarm.Clear();
        for (int i = 0; i < m_cardSwarmData.numCards; i++)
        {
            GameObject prefab = m_cardSwarmData.cardSwarmPool[i % m_cardSwarmData.cardSwarmPool.Length];
            GameObject cardInstance = ObjectUtils.Instantiate(prefab, transform);

            // Spawn it somewhere. Prevent spawning at origin.
            while (cardInstance.gameObject.transform.position.sqrMagnitude <= 0.0f)
            {
                cardInstance.gameObject.transform.position = UnityEngine.Random.insideUnitSphere + (Vector3.up * 1.1f);
            }
            cardInstance.gameObject.SetActive(false);
            m_cardSwarm.Add(cardInstance);
        }
        // The manager gets the whole list now, while every card is inactive, and the swarm stays
        // off until EnableCardSwarm.
        m_cardSwarmData.manager.Init(m_cardSwarm);

        m_cardSwarmData.manager.gameObject.SetActive(false);

        WorldDarkenLight playerLight;
        playerLight = playerController.gameObject.AddComponent<WorldDarkenLight>();
        playerLight.Radius = m_worldDarkenData.player.radius;
        playerLight.Exponent = m_worldDarkenData.player.exponent;
        playerLight.Strength = m_worldDarkenData.player.strength;
        m_darkenLights.Add(playerLight);

        // Ensure camera pivots are in their starting state.
        for (int i = 0; i < m_phaseTransitionData.pivots.Length; i++)
        {
            // Only the pivot itself is live. The two config objects hold the end poses that
            // ChangeCameraPhase lerps between.
            m_phaseTransitionData.pivots[i].bossConfig.gameObject.SetActive(false);
            m_phaseTransitionData.pivots[i].waveConfig.gameObject.SetActive(false);
        }

        // Cache everything.
        if (!Game.IsDevRun)
        {
            // Caches the three boss-stage items ahead of the equipment swaps in
            // PlayerFinisherStageTransition. Dev runs skip this.
            playerController.Inventory.CacheEquipment(BossBattleHelper.Instance.Weapon1H.Equipment.ResolveEquipmentPrefab());
            playerController.Inventory.CacheEquipment(BossBattleHelper.Instance.Shield.Equipment.ResolveEquipmentPrefab());
            playerController.Inventory.CacheEquipment(BossBattleHelper.Instance.WeaponDW.Equipment.ResolveEquipmentPrefab());
        }

        if (LevelPool.Instance == null)
        {
            // Ensures a LevelPool exists before the next statement uses LevelPool.Instance.
            GameObject levelPoolObj = new GameObject("Level Pool");
            levelPoolObj.AddComponent<LevelPool>();
        }

        yield return StartCoroutine(LevelPool.Instance.CacheAndBuild(null, true));

        if (Game.IsDevRun)
        {
            m_companionCards = new List<CompanionCard>();
        }
        else
        {
            m_companionCards = Player.Instance.DeckCardSet.Cards.OfType<CompanionCard>().ToList();
        }

        // Wait for AI manager.
        while (AIManager.Instance == null || Player.Instance == null || PlayerCamera.Instance == null)
        {
            yield return null;
        }

        PlayerCamera playerCamera = PlayerCamera.Instance;
        // Remembered so that OnDestroy can put the camera's ease back.
        m_oldCameraEaseDuration = playerCamera.EaseDuration;

        m_phasePostEffect = playerCamera.GetComponent<HoFUberPostProcessing>();

        m_player = player.PlayerController.GetComponent<Destroyable>();

        // Kallas is created on the Enemy team and the dealer on the Player team, each with a spawn
        // handler plus the shared HUD handler.
        AISpawner kallasSpawner = AISpawner.Create(m_bossSpawner.spawner, null, TeamType.Enemy, m_bossSpawner.transform, m_bossSpawner.transform.position, m_bossSpawner.transform.rotation);
        kallasSpawner.OnAISpawned += new AISpawner.OnAISpawnedHandler(OnBossSpawned);
        kallasSpawner.OnAISpawned += new AISpawner.OnAISpawnedHandler(OnAISpawnedHUD);
        m_spawners.Add(kallasSpawner);

        AISpawner dealerSpawner = AISpawner.Create(m_dealerSpawner.spawner, null, TeamType.Player, m_dealerSpawner.transform, m_dealerSpawner.transform.position, m_dealerSpawner.transform.rotation);
        dealerSpawner.OnAISpawned += new AISpawner.OnAISpawnedHandler(OnDealerSpawned);
        dealerSpawner.OnAISpawned += new AISpawner.OnAISpawnedHandler(OnAISpawnedHUD);
        m_spawners.Add(dealerSpawner);

        // Companions come from wave 0. The stat effects are then told that the first wave's
        // equipment is in use.
        m_companionsOnStairs = false;
        SpawnCompanions();
        OnPlayerEquipmentChanged(BossBattlePlayerStatEffect.BossWave.First);

    }

    /// <summary>
    /// Notifies every boss card carrying a BossBattlePlayerStatEffect which wave's equipment is
    /// active. Cards without the component are skipped.
    /// </summary>
    void OnPlayerEquipmentChanged(BossBattlePlayerStatEffect.BossWave a_wave)
    {
        List<EquipmentCard> cards = BossBattleHelper.Instance.Cards;
        for (int i = 0; i < cards.Count; i++)
        {
            BossBattlePlayerStatEffect statEffect = cards[i].GetComponent<BossBattlePlayerStatEffect>();
            if (statEffect != null) statEffect.OnBossPlayerEquipmentChanged(a_wave);
        }
    }

    /// <summary>
    /// Poses the spawned companions on the stairs, and it runs at most once. Every stair pose is
    /// hidden and every missing marker shown; then, for each companion, it posts the stairs
    /// stimulus, moves the companion onto its pose, hides its marker and hides the swords for
    /// Colbjorn and Estrella. Because of the guard, only companions already in m_spawnedCompanions
    /// at the first call are posed.
    /// </summary>
    void CompanionStimulusBossStairs()
    {
        if (m_companionsOnStairs) return;

        m_companionsOnStairs = true;

        m_placements.companionStairs.ariadne.gameObject.SetActive(false);
        m_placements.companionStairs.colbjorn.gameObject.SetActive(false);
        m_placements.companionStairs.estrella.gameObject.SetActive(false);
        m_placements.companionStairs.malaclypse.gameObject.SetActive(false);

        m_placements.companionStairsMissing.ariadne.gameObject.SetActive(true);
        m_placements.companionStairsMissing.colbjorn.gameObject.SetActive(true);
        m_placements.companionStairsMissing.estrella.gameObject.SetActive(true);
        m_placements.companionStairsMissing.malaclypse.gameObject.SetActive(true);

        for (int i = 0; i < m_spawnedCompanions.Count; i++)
        {
            AI ai = m_spawnedCompanions[i];

            ai.GetComponent<Actor>().PostStimulus(new StimulusBossStairs());
            // Disabling the NavMeshAgent lets the warp below stick, because an enabled agent
            // drives the transform.
            ai.GetComponent<NavMeshAgent>().enabled = false;
            CompanionRef companionRef = ai.Ref.GetComponent<CompanionRef>();
            // Companions without a CompanionRef still receive the stimulus but are not moved.
            if (companionRef == null)
            {
                continue;
            }
            Model model = ai.GetComponent<Controller>().Model;

            Transform locationTrans = ai.transform;
            switch (companionRef.CompanionType)
            {
                case CompanionType.Ariadne:
                    {
                        locationTrans = m_placements.companionStairs.ariadne;
                        m_placements.companionStairsMissing.ariadne.gameObject.SetActive(false);
                    }
                    break;
                case CompanionType.Colbjorn:
                    {
                        locationTrans = m_placements.companionStairs.colbjorn;
                        m_placements.companionStairsMissing.colbjorn.gameObject.SetActive(false);
                        ToggleModelAttach(model, "sword", false);
                        ToggleModelAttach(model, "sword2", false);
                    }
                    break;
                case CompanionType.Estrella:
                    {
                        locationTrans = m_placements.companionStairs.estrella;
                        m_placements.companionStairsMissing.estrella.gameObject.SetActive(false);
                        ToggleModelAttach(model, "sword", false);
                    }
                    break;
                case CompanionType.Malaclypse:
                    {
                        locationTrans = m_placements.companionStairs.malaclypse;
                        m_placements.companionStairsMissing.malaclypse.gameObject.SetActive(false);
                    }
                    break;
                default:
                    continue;
            }

            // The pose object is re-enabled and the AI placed on its position and rotation.
            locationTrans.gameObject.SetActive(true);
            MatchTransform(ai.transform, locationTrans);
        }
    }

    /// <summary>
    /// A result equal to the model's own transform is treated as not found, so the model root is
    /// never toggled. A null model is ignored.
    /// </summary>
    void ToggleModelAttach(Model a_model, string a_attach, bool a_active)
    {
        if (a_model == null)
        {
            return;
        }

        Transform attachNode = a_model.FindAttachNode(a_attach);

        if (attachNode == a_model.transform)
        {
            return;
        }

        attachNode.gameObject.SetActive(a_active);
    }

    /// <summary>
    /// Turns off the overlay, unhooks the HUD handler from the stored spawners, releases the
    /// singleton and restores the camera ease captured in Init.
    /// </summary>
    void OnDestroy()
    {
        if (m_phasePostEffect != null)
        {
            m_phasePostEffect.EnableOverlayColor = false;
        }

        for (int i = 0; i < m_spawners.Count; i++)
        {
            m_spawners[i].OnAISpawned -= OnAISpawnedHUD;
        }
        m_spawners.Clear();

        if (Instance == this)
        {
            Instance = null;
        }

        PlayerCamera playerCam = PlayerCamera.Instance;
        if (playerCam != null && 0.0f <= m_oldCameraEaseDuration)
        {
            playerCam.EaseDuration = m_oldCameraEaseDuration;
        }
    }

    /// <summary>
    /// Spawns the next wave, or sets State.None once every wave has been used. It runs from
    /// PlayCathedralIntro for wave 0 and from an Invoke 2.5s after BossStageFinished for later
    /// waves.
    /// </summary>
    void Trigger()
    {
        if (m_waveIndex >= m_waves.Length)
        {
            m_state = State.None;
            return;
        }

        MusicManager.Instance.Pop(m_kallasFinisherMusic);
        m_state = State.FightWave;
        // WaveDefeated already cleaned up the last wave. This call catches enemies re-added by
        // OnAIReanimated since then.
        CleanUpWave();

        Debug.Log("Spawning wave index " + m_waveIndex);
        WaveSpawn waveSpawn = m_waves[m_waveIndex];
        // The finisher cameras follow the wave that is about to start.
        m_finisherCameraLeft = waveSpawn.finisherCameraLeft;
        m_finisherCameraRight = waveSpawn.finisherCameraRight;

        for (int i = 0; i < waveSpawn.enemies.Length; i++)
        {
            SpawnData spawnData = waveSpawn.enemies[i];
            if (spawnData.spawner != null)
            {
                Debug.Log("BossBattleManager spawning enemy AI: " + spawnData.spawner.name);
                AISpawner spawnedAI = AISpawner.Create(spawnData.spawner, null, TeamType.Enemy, spawnData.transform, spawnData.transform.position, spawnData.transform.rotation);
                spawnedAI.Brimstone = spawnData.brimstone;
                spawnedAI.OnAISpawned += OnEnemyAISpawned;
            }
        }

        // For example, the first call spawns m_waves[0] and leaves the index at 1.
        m_waveIndex++;
    }

    /// <summary>
    /// Invoked 1s after BossStageFinished, when a wave remains. It clears the leap flag, switches
    /// off the boss and dealer lights and starts the fade back to Day.
    /// </summary>
    void EnterInvinciblePhase()
    {
        m_kallasLeaptDown = false;

        StopPhaseTransition();
        SetDealerKallasLightsActive(false);
        m_phaseCoroutine = StartCoroutine(LeaveNightPhase());
    }

    /// <summary>
    /// Called from outside this class. It marks the leap and starts the boss phase.
    /// </summary>
    public void OnKallasLeapDown()
    {
        m_kallasLeaptDown = true;

        LeaveInvinciblePhase();
    }

    public void OnKallasLeapDownVO()
    {
        // Values 1 to 3 mean the first, second or third wave is active. Any other index plays
        // nothing. OnKallasLeapUpVO uses the same mapping.
        switch (m_waveIndex)
        {
            case 1:
                TriggerVoice(Voice.Trigger.KallasArenaWave1);
                break;
            case 2:
                TriggerVoice(Voice.Trigger.KallasArenaWave2);
                break;
            case 3:
                TriggerVoice(Voice.Trigger.KallasArenaWave3);
                break;
        }
    }

    public void OnKallasLeapUpVO()
    {
        switch (m_waveIndex)
        {
            case 1:
                TriggerVoice(Voice.Trigger.KallasThroneWave1);
                break;
            case 2:
                TriggerVoice(Voice.Trigger.KallasThroneWave2);
                break;
            case 3:
                TriggerVoice(Voice.Trigger.KallasThroneWave3);
                break;
        }
    }

    /// <summary>
    /// Starts the boss phase: it restarts the dealer voice loop, makes Kallas the primary camera
    /// target, switches to the boss health bars, turns on the boss and dealer lights and fades to
    /// Night.
    /// </summary>
    void LeaveInvinciblePhase()
    {
        if (m_voiceCoroutine != null)
        {
            StopCoroutine(m_voiceCoroutine);
        }
        m_voiceCoroutine = StartCoroutine(BossPhaseVoice());

        m_bossAI.GetComponentInChildren<CameraTarget>().IsPrimaryTarget = true;

        UpdateHealthBars(true);

        StopPhaseTransition();
        SetDealerKallasLightsActive(true);
        m_phaseCoroutine = StartCoroutine(EnterNightPhase());
    }

    /// <summary>
    /// Slot 0 is shown only in the boss phase. Slots 1 to 4 are shown only outside it, one per
    /// spawned companion: with 2 companions in a wave phase, slots 1 and 2 show and slots 3 and 4
    /// stay hidden.
    /// </summary>
    void UpdateHealthBars(bool a_bossPhase)
    {
        CombatHUD hud = UI2D.Instance.CombatHUD;
        hud.SetBossHealthBarVisible(a_bossPhase);
        hud.SetHealthBarVisible(0, a_bossPhase);
        hud.SetHealthBarVisible(1, !a_bossPhase && m_spawnedCompanions.Count >= 1);
        hud.SetHealthBarVisible(2, !a_bossPhase && m_spawnedCompanions.Count >= 2);
        hud.SetHealthBarVisible(3, !a_bossPhase && m_spawnedCompanions.Count >= 3);
        hud.SetHealthBarVisible(4, !a_bossPhase && m_spawnedCompanions.Count >= 4);
    }

    /// <summary>
    /// The first line plays after a random 6 to 12 seconds. Each later line waits until no voice
    /// clip is playing and then 30 to 40 seconds more. The loop only ends when the coroutine is
    /// stopped.
    /// </summary>
    IEnumerator BossPhaseVoice()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(6.0f, 12.0f));

        Voice voice = Voice.Instance;

        while (true)
        {
            while (voice.CurrentClip != null)
            {
                yield return null;
            }

            voice.PostTrigger(Voice.Trigger.DealerCompanionFlavor);

            yield return new WaitForSeconds(UnityEngine.Random.Range(30.0f, 40.0f));
        }
    }

    /// <summary>
    /// Needs both the boss and the dealer to have spawned.
    /// </summary>
    void SetDealerKallasLightsActive(bool a_active)
    {
        ToggleModelAttach(m_bossAI.GetComponent<Controller>().Model, "boss_light", a_active);
        ToggleModelAttach(m_dealerAI.GetComponent<Controller>().Model, "dealer_light", a_active);
    }

    void StopPhaseTransition()
    {
        if (m_phaseCoroutine != null)
        {
            StopCoroutine(m_phaseCoroutine);
            m_phaseCoroutine = null;
        }
    }

    /// <summary>
    /// Creates spawners for the companions of m_waves[m_waveIndex] and decides m_goodEnding. If no
    /// spawner is created, no spawn callback will ever run the stairs setup, so it is run directly
    /// at the end.
    /// </summary>
    void SpawnCompanions()
    {
        WaveSpawn waveSpawn = m_waves[m_waveIndex];

        if (m_waveIndex == 0) m_goodEnding = true; // Only evaluates in the first wave.
        var spawn = true;
        for (int i = 0; i < waveSpawn.companions.Length; i++)
        {
            CompanionSpawn companionSpawn = waveSpawn.companions[i];
            // A companion with no required card always qualifies. Otherwise its card must be in
            // the deck.
            bool hasCard = companionSpawn.requiredCard == null || companionSpawn.requiredCard.IsNull || UnlockedCompanionCard(companionSpawn.requiredCard.Id);
            if (hasCard)
            {
                SpawnData spawnData = companionSpawn.spawn;
                if (companionSpawn.spawn.spawner != null)
                {
                    Debug.Log("BossBattleManager spawning companion AI: " + spawnData.spawner.name);
                    AISpawner spawnedAI = AISpawner.Create(spawnData.spawner, null, TeamType.Player, spawnData.transform, spawnData.transform.position, spawnData.transform.rotation);
                    spawnedAI.OnAISpawned += OnCompanionAISpawned;
                    spawnedAI.OnAISpawned += OnAISpawnedHUD;
                    m_spawners.Add(spawnedAI);
                    // At least one spawner exists, so OnCompanionAISpawned will run the stairs
                    // setup instead.
                    spawn = false;
                }
            }
            else if (m_waveIndex == 0)
            {
                // A missing card on wave 0 rules out the good ending. A qualifying companion whose
                // spawner is null does not.
                m_goodEnding = false;
            }
        }
        if (spawn) CompanionStimulusBossStairs();
    }

    /// <summary>
    /// Linear search of the deck's companion cards by card id.
    /// </summary>
    bool UnlockedCompanionCard(string a_id)
    {
        for (int i = 0; i < m_companionCards.Count; i++)
        {
            CompanionCard companion = m_companionCards[i];
            if (companion.CardData.Id == a_id)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Does nothing without an active CombatEncounter. AIs whose Ref hides the health bar are not
    /// added.
    /// </summary>
    void OnAISpawnedHUD(AI a_ai)
    {
        CombatEncounter encounter = CombatEncounter.Instance;
        if (encounter == null)
        {
            return;
        }

        if (a_ai.Ref.ShowHealthBar)
        {
            encounter.AIWithHealthBars.Add(a_ai);
        }
    }

    void OnBossSpawned(AI a_ai)
    {
        Destroyable aiDestroyable = a_ai.GetComponent<Destroyable>();
        // The hook only clears Kallas as the camera's primary target; the wave and boss flow is
        // driven elsewhere.
        aiDestroyable.OnDestroyed += OnBossDestroyed;

        // Add a little light around the boss.
        m_bossAI = a_ai;

        WorldDarkenLight kallasLight;
        kallasLight = m_bossAI.gameObject.AddComponent<WorldDarkenLight>();
        kallasLight.Radius = m_worldDarkenData.kallas.radius;
        kallasLight.Exponent = m_worldDarkenData.kallas.exponent;
        kallasLight.Strength = m_worldDarkenData.kallas.strength;
        m_darkenLights.Add(kallasLight);
    }

    void OnDealerSpawned(AI a_ai)
    {
        // Cache our dealer so he can speak at the right times.
        m_dealerAI = a_ai;

        WorldDarkenLight dealerLight;
        dealerLight = m_dealerAI.gameObject.AddComponent<WorldDarkenLight>();
        dealerLight.Radius = m_worldDarkenData.dealer.radius;
        dealerLight.Exponent = m_worldDarkenData.dealer.exponent;
        dealerLight.Strength = m_worldDarkenData.dealer.strength;
        // Overrides the strength just read, so the dealer light always has strength 1.
        dealerLight.Strength = 1.0f;
        m_darkenLights.Add(dealerLight);
    }

    void OnCompanionAISpawned(AI a_ai)
    {
        m_spawnedCompanions.Add(a_ai);
        // Each spawn schedules a call 0.4s later. The guard in CompanionStimulusBossStairs turns
        // every call after the first into a no-op.
        Invoke(nameof(CompanionStimulusBossStairs), 0.4f);
    }

    /// <summary>
    /// Tracks the enemy in both lists, listens for its death, plays the spawn effect and fades its
    /// model in.
    /// </summary>
    void OnEnemyAISpawned(AI a_ai)
    {
        Destroyable spawnedEnemy = a_ai.GetComponent<Destroyable>();

        m_spawnedEnemies.Add(spawnedEnemy);
        m_activeSpawnedEnemies.Add(spawnedEnemy);
        spawnedEnemy.OnDestroyed += OnEnemyDestroyed;

        Controller spawnedController = spawnedEnemy.GetComponent<Controller>();
        m_effectSet.Trigger("enemy_spawn", spawnedController.Model);

        StartCoroutine(FadeInController(spawnedController));
    }

    /// <summary>
    /// Forces FADEOUT_ON with full strength on every material of the enemy, including inactive
    /// children, waits 0.25s, then lowers the strength to 0 over 0.6s. For example, 0.3s into the
    /// fade the strength is 0.5.
    /// </summary>
    IEnumerator FadeInController(Controller a_controller)
    {
        List<Renderer> modelRenderers = new List<Renderer>();
        List<Material> materials = new List<Material>();
        modelRenderers.AddRange(a_controller.GetComponentsInChildren<MeshRenderer>(true));
        modelRenderers.AddRange(a_controller.GetComponentsInChildren<SkinnedMeshRenderer>(true));

        for (int i = 0; i < modelRenderers.Count; i++)
        {
            // Renderer.materials returns per-renderer instances, so the fade affects only this
            // enemy.
            materials.AddRange(modelRenderers[i].materials);
        }

        for (int i = 0; i < materials.Count; i++)
        {
            materials[i].EnableKeyword("FADEOUT_ON");
            materials[i].SetFloat("_FadeoutStrength", 1.0f);
        }

        yield return new WaitForSeconds(0.25f);

        float fadeDuration = 0.6f;
        float startTime = Time.time;
        float lerpVal = 0.0f;

        while (lerpVal < 1.0f)
        {
            yield return null;
            lerpVal = Mathf.Clamp01((Time.time - startTime) / fadeDuration);

            for (int i = 0; i < materials.Count; i++)
            {
                materials[i].SetFloat("_FadeoutStrength", 1.0f - lerpVal);
            }
        }

        // This isn't quite accurate, so disable the flag manually.
        for (int i = 0; i < materials.Count; i++)
        {
            materials[i].DisableKeyword("FADEOUT_ON");
        }
    }

    /// <summary>
    /// Subscribes to reanimation so a revived enemy is tracked again. When the last active enemy
    /// falls, the defeat effect plays and WaveDefeated runs 0.5s later. A revived enemy is not put
    /// back into the active list, so it does not hold up the end of the wave.
    /// </summary>
    void OnEnemyDestroyed(Destroyable a_destroyable, ICombatEffectContainer a_container)
    {
        a_destroyable.OnReanimated += OnAIReanimated;

        m_activeSpawnedEnemies.Remove(a_destroyable);

        if (m_activeSpawnedEnemies.Count == 0)
        {
            TriggerEffect("enemy_wave_defeated");
            Invoke(nameof(WaveDefeated), 0.5f);
        }
    }

    /// <summary>
    /// Switches to the boss stage and schedules removal of the wave's bodies.
    /// </summary>
    void WaveDefeated()
    {
        m_state = State.FightBoss;
        CleanUpWave();
    }

    /// <summary>
    /// Takes a snapshot of the list and clears it before the delayed coroutine starts, so enemies
    /// added later go into the next batch. An empty list starts nothing.
    /// </summary>
    void CleanUpWave()
    {
        if (m_spawnedEnemies.Count == 0)
        {
            return;
        }

        List<Destroyable> oldEnemies = new List<Destroyable>();
        oldEnemies.AddRange(m_spawnedEnemies);
        m_spawnedEnemies.Clear();

        StartCoroutine(DoCleanUpWave(oldEnemies, 4.0f));
    }

    /// <summary>
    /// Despite its name, startTime holds the end of the delay. Forfeits stay blocked until the
    /// whole batch is deactivated.
    /// </summary>
    IEnumerator DoCleanUpWave(List<Destroyable> a_destroyables, float a_delay = 4.0f)
    {
        // Block forfeits while the wave is being cleaned up.
        BlockForfeit += 1;

        // Short wait before cleaning up.
        float startTime = Time.time + a_delay;
        while (startTime > Time.time)
        {
            yield return null;
        }

        for (int i = 0; i < a_destroyables.Count; ++i)
        {
            Destroyable enemy = a_destroyables[i];
            CleanUpCombatant(enemy);
        }

        BlockForfeit -= 1;
    }

    /// <summary>
    /// Deactivates the combatant, stops it attacking, clears its queued actions and destroys its
    /// Cloth components.
    /// </summary>
    void CleanUpCombatant(Destroyable a_destroyable)
    {
        a_destroyable.gameObject.SetActive(false);

        AIController aiController = a_destroyable.GetComponent<AIController>();
        if (aiController != null)
        {
            aiController.CanAttackTarget = false;
        }

        Actor actor = a_destroyable.GetComponent<Actor>();
        if (actor != null)
        {
            actor.ClearAllActions();
        }

        // Disable cloth to avoid error spam.
        Cloth[] clothes = a_destroyable.GetComponentsInChildren<Cloth>(true);
        foreach (Cloth cloth in clothes)
        {
            Destroy(cloth);
        }
    }

    /// <summary>
    /// Swaps the subscriptions so the next death is handled again. The enemy rejoins only the
    /// cleanup list.
    /// </summary>
    void OnAIReanimated(Destroyable a_destroyable)
    {
        a_destroyable.OnDestroyed += OnEnemyDestroyed;
        a_destroyable.OnReanimated -= OnAIReanimated;
        m_spawnedEnemies.Add(a_destroyable);
    }

    void OnBossDestroyed(Destroyable a_destroyable, ICombatEffectContainer a_container)
    {
        CameraTarget bossTarget = m_bossAI.GetComponentInChildren<CameraTarget>();
        bossTarget.IsPrimaryTarget = false;
    }

    /// <summary>
    /// Public stage switch. On the last wave it sets up the ending instead. Otherwise it records
    /// combat stats, reverts and destroys the current weapon and shield models, equips the next
    /// wave's set, re-initialises the inventory and swaps in the stance's PlayerCombat.
    /// WaitForSwitchWeapons then builds the new models.
    /// </summary>
    public void PlayerFinisherStageTransition()
    {
        if (m_waveIndex >= m_waves.Length)
        {
            SetDealerKallasLightsActive(false);
            PositionActorsForEnding();
            return;
        }

        Player player = Player.Instance;
        EquipmentStats.Instance.AddCombatStats(Player.Instance.InventoryData.EquippedCards);
        CombatStats.Instance.Init();

        // cache variables for custom model unwraps
        List<Model> modelCache = player.PlayerController.Inventory.Weapon.AllModels;
        player.PlayerController.Inventory.Weapon.RevertAttributesAndTemplates();

        if (player.PlayerController.Inventory.Shield != null)
        {
            player.PlayerController.Inventory.Shield.RevertAttributesAndTemplates();
            modelCache.Add(player.PlayerController.Inventory.Shield.Model);
        }

        // Destroys the old models here; the new ones are created later in WaitForSwitchWeapons.
        for (int i = 0; i < modelCache.Count; i++)
        {
            modelCache[i].DestroyChildEffects();
            ObjectUtils.Destroy(modelCache[i].gameObject);
        }

        switch (m_waveIndex) // this index was just incremented, so this is the assignment for the NEXT wave
        {
            // Any other index leaves the equipped cards as they are.
            case 1: // second wave goes to 1h, equipped
                {
                Inventory.Equip(player.InventoryData, BossBattleHelper.Instance.Weapon1H);
                Inventory.Equip(player.InventoryData, BossBattleHelper.Instance.Shield);
                OnPlayerEquipmentChanged(BossBattlePlayerStatEffect.BossWave.Second);
                }
                break;
            case 2: // last wave goes to dual wield, no shield
                {
                Inventory.Equip(player.InventoryData, BossBattleHelper.Instance.WeaponDW);
                Inventory.Unequip(player.InventoryData, BossBattleHelper.Instance.Shield);
                OnPlayerEquipmentChanged(BossBattlePlayerStatEffect.BossWave.Third);
                }
                break;
        }
        // The stance comes from the newly equipped weapon and must be OneHanded or DualWielding,
        // the only keys in the two maps.
        Handedness nextStance = player.InventoryData.Weapon.Prefab.Handedness;
        PlayerController controller = player.PlayerController;
        controller.Inventory.Init(player.InventoryData);
        controller.ReplacePlayerCombat(m_playerCombats[nextStance]);

        StartCoroutine(WaitForSwitchWeapons());
    }

    /// <summary>
    /// Waits for the customisation cache, rebuilds the shield and weapon models, applies the
    /// stance's animator controller and re-initialises the weapon and bash UIs, all with forfeits
    /// blocked.
    /// </summary>
    IEnumerator WaitForSwitchWeapons()
    {
        // Block forfeiting in the middle of changing stance.
        BlockForfeit += 1;

        Player player = Player.Instance;
        Handedness nextStance = player.InventoryData.Weapon.Prefab.Handedness;

        PlayerController controller = player.PlayerController;

        yield return StartCoroutine(Player.Instance.Customisation.WaitForCache());

        // Shield may not be revealed to the player at first wave and yet be in a player state object.
        if (m_waveIndex == 1)
        {
            // The second wave (index 1) is the one that gains a shield. The third-wave branch
            // unequips it, so no shield is rebuilt then.
            controller.Inventory.CreateShield();
        }
        controller.Inventory.CreateWeapon();

        controller.Model.Animator.runtimeAnimatorController = m_playerControllers[nextStance];

        PlayerWeaponUI.Instance.BossInit();
        PlayerBashUI.Instance.BossInit();

        controller.Animator.Trigger("HitKnockdown");

        BlockForfeit -= 1;
    }

    /// <summary>
    /// Places the dealer and companions on the chosen ending set and starts their cinematic
    /// animations, with the companions animating only on the good ending. It then shows the card
    /// swarm and schedules its send-off.
    /// </summary>
    void PositionActorsForEnding()
    {
        EndingPlacements endingSet = m_goodEnding ? m_placements.goodEnding : m_placements.badEnding;

        if (endingSet.lights != null)
        {
            endingSet.lights.gameObject.SetActive(true);
        }

        m_dealerAI.GetComponent<NavMeshAgent>().enabled = false;
        MatchTransform(m_dealerAI.transform, endingSet.dealer);
        m_dealerAI.GetComponent<Controller>().Animator.Trigger(m_goodEnding ? "CinematicGoodEnd" : "CinematicBadEnd");

        for (int i = 0; i < m_spawnedCompanions.Count; i++)
        {
            AI ai = m_spawnedCompanions[i];

            ai.GetComponent<NavMeshAgent>().enabled = false;
            CompanionRef companionRef = ai.Ref.GetComponent<CompanionRef>();

            if (companionRef == null)
            {
                continue;
            }

            Controller companionController = ai.GetComponent<Controller>();
            Model model = companionController.Model;
            Transform locationTrans = ai.transform;

            companionController.EffectSet.Trigger("kallas_snare_stop", model);

            switch (companionRef.CompanionType)
            {
                case CompanionType.Ariadne:
                    locationTrans = endingSet.ariadne;
                    break;
                case CompanionType.Colbjorn:
                    locationTrans = endingSet.colbjorn;
                    break;
                case CompanionType.Estrella:
                    locationTrans = endingSet.estrella;
                    // Estrella draws her pistol for the ending by swapping the belt attach node
                    // for the hand node.
                    model.FindAttachNode("belt_pistol").gameObject.SetActive(false);
                    model.FindAttachNode("hand_pistol").gameObject.SetActive(true);
                    break;
                case CompanionType.Malaclypse:
                    locationTrans = endingSet.malaclypse;
                    break;
                default:
                    continue;
            }

            MatchTransform(ai.transform, locationTrans);

            if (m_goodEnding)
            {
                ai.GetComponent<Controller>().Animator.Trigger("CinematicGoodEnd");
            }
        }

        EnableCardSwarm();
        // Cancelling first keeps a single send pending if this method runs again.
        CancelInvoke(nameof(SendCardSwarmToTarget));
        Invoke(nameof(SendCardSwarmToTarget), m_goodEnding ? m_cardSwarmData.goodEndDealToPlayerTime : m_cardSwarmData.badEndDealToDealerTime);
    }

    void EnableCardSwarm()
    {
        m_cardSwarmData.manager.gameObject.SetActive(true);

        for (int i = 0; i < m_cardSwarm.Count; i++)
        {
            m_cardSwarm[i].gameObject.SetActive(true);
        }

        m_cardSwarmData.manager.OrbitObjects(m_goodEnding);
    }

    /// <summary>
    /// On the good ending the swarm flies to the player's "hand_r_cards" attach node. On the bad
    /// ending it returns to orbit the throne.
    /// </summary>
    void SendCardSwarmToTarget()
    {
        if (m_goodEnding)
        {
            m_cardSwarmData.manager.SendObjectsToPoint(m_player.GetComponent<Controller>().Model.FindAttachNode("hand_r_cards"));
        }
        else
        {
            m_cardSwarmData.manager.SendObjectsToOrbitThrone();
        }
    }

    /// <summary>
    /// Saves the ending and completes the challenge with SuccessToken before the cinematic plays.
    /// It then hides the HUD, blocks input, plays the ending camera with no ease, fades to black
    /// over 1s, removes the camera, unblocks input and reports completion to the challenge
    /// listeners, presence and the encounter.
    /// </summary>
    IEnumerator PlayEnding(AnimatedCamera a_previousCamera, EndingPlacements a_endingPlacements)
    {
        BlockForfeit += 1;
        BossBattleHelper.Instance.SaveEnding(m_goodEnding);
        CompleteChallenge(Challenge.StatusType.SuccessToken); // Mark this run as complete

        CombatHUD hud = UI2D.Instance.CombatHUD;
        if (hud.IsShowing)
        {
            hud.Hide();
        }

        // Block input from the player and disable player menu input so it doesn't fade in during the cinematic.
        Game.Instance.ActiveGameState.BlockInput = true;
        // Only a previous camera flagged DontRemove is removed by hand here, the same check the
        // normal finisher path uses.
        if (PlayerCamera.Instance && a_previousCamera.DontRemove)
        {
            PlayerCamera.Instance.Remove(a_previousCamera);
        }

        AnimatedCamera animatedCamera = Instantiate(a_endingPlacements.animatedCamera);
        animatedCamera.transform.parent = m_placements.animatedCameraParent;
        animatedCamera.transform.localPosition = Vector3.zero;
        animatedCamera.transform.localRotation = Quaternion.identity;
        // With a zero delay, the first wait loop below exits at once.
        const float delay = 0.0f;

        PlayerCamera cam = PlayerCamera.Instance;
        float oldEaseDuration = cam.EaseDuration;
        cam.EaseDuration = delay;
        StartCoroutine(animatedCamera.Play(this));

        float endTime = Game.RealTime + delay;

        while (Game.RealTime < endTime)
        {
            yield return null;
        }
        while (animatedCamera.IsAnimating)
        {
            yield return null;
        }

        float fadeAmount = 1.0f;
        float myTime = Time.time + 1.0f;
        PlayerCamera.Instance.CameraFadeComponent.FadeToColor(Color.black, fadeAmount);

        while (Time.time < myTime)
        {
            yield return null;
        }

        if (PlayerCamera.Instance)
        {
            PlayerCamera.Instance.Remove(animatedCamera);
        }

        cam.FocalPointTransformOverride = null;
        cam.EaseDuration = oldEaseDuration;

        // Unblock ui.
        Game.Instance.ActiveGameState.BlockInput = false;
        
        // Send event.
        if (ChallengeManager.OnChallengeCompleted != null)
        {
            ChallengeManager.OnChallengeCompleted(Challenge.Instance);
        }

        // Update user presence to show complete.
        ProfileManager.Instance.SetCurrentGamePresence();

        // Let the game state know we've completed.
        CombatEncounter encounter = CombatEncounter.Instance;
        encounter.Complete(new CombatEncounter.CompleteContext { Success = true });

        BlockForfeit -= 1;
    }

    /// <summary>
    /// For Success or SuccessToken it sets the status and increments the completion count. For
    /// every status it posts analytics, saves the challenge, collects the token owners and shards
    /// of unlockable boss cards and hands them to their managers. The result data is stored on the
    /// profile only if it earned something, and the profile is then saved.
    /// </summary>
    public void CompleteChallenge(Challenge.StatusType a_challengeStatus)
    {
        // Commit the results
        Challenge challenge = Challenge.Instance;

        if (a_challengeStatus == Challenge.StatusType.Success || a_challengeStatus == Challenge.StatusType.SuccessToken)
        {
            challenge.SetStatus(a_challengeStatus);
            challenge.Data.TimesCompleted++;
        }

        Analytics.PostChallengeResult(challenge.Status);

        // Create skeleton result data & populate with what we know
        ChallengeResultData resultData = new ChallengeResultData(challenge.Id);

        Challenge.SaveToProfile(challenge);

        if (a_challengeStatus == Challenge.StatusType.Success || a_challengeStatus == Challenge.StatusType.SuccessToken)
        {
            // The second argument is true for Success and false for SuccessToken.
            TokenManager.Instance.InitialiseRunInProgress(challenge.ChallengeCard, a_challengeStatus != Challenge.StatusType.SuccessToken);
        }

        EquipmentStats.Instance.AddCombatStats(Player.Instance.InventoryData.EquippedCards);

        List<TokenOwner> tokenOwners = new List<TokenOwner>();
        List<Card> earnedShards = new List<Card>();
        List<EquipmentCard> cards = BossBattleHelper.Instance.Cards;
        for (int i = 0; i < cards.Count; i++)
        {
            EquipmentCard card = cards[i];
            if (EquipmentStats.Instance.CanUnlock(card))
            {
                // A card with a TokenOwner counts as a token even if it also has a ShardType.
                if (card.TokenOwner != null)
                {
                    tokenOwners.Add(card.TokenOwner);
                }
                else if (card.ShardType != null)
                {
                    earnedShards.Add(card);
                }
            }
        }

        ShardManager.Instance.SetPendingActivations(earnedShards);
        TokenManager.Instance.ApplyPendingData(challenge, resultData, tokenOwners);
        EquipmentStats.Instance.ClearChallengeData();

        // The result is kept only when it has a gold token id or a silver token. Otherwise the
        // profile stores null.
        if (string.IsNullOrEmpty(resultData.GoldTokenId) && !resultData.SilverToken)
        {
            resultData = null;
        }

        ProfileManager.Instance.Profile.LastChallengeResult = resultData;
        ProfileManager.Instance.ClearProgress();

        ProfileManager.Instance.SaveAsync(true);
    }

    /// <summary>
    /// Ends the boss stage: it stops the flavour voice loop, pushes the finisher music and enters
    /// FinishBoss so BossProneFinisherBegin can run.
    /// </summary>
    public void BossStageFightWon()
    {
        if (m_voiceCoroutine != null)
        {
            StopCoroutine(m_voiceCoroutine);
            m_voiceCoroutine = null;
        }

        MusicManager.Instance.Push(m_kallasFinisherMusic, false);

        m_state = State.FinishBoss;

        // On the last wave, Kallas is defeated last. The player will play their final finisher now, so allow the dealer to chat a bit.
        if (m_waveIndex >= m_waves.Length)
        {
            Voice.Instance.PostTrigger(Voice.Trigger.DealerCompanionVictory);
        }
    }

    /// <summary>
    /// Runs at the end of each normal finisher. With waves remaining it restores the wave HUD,
    /// returns to FightWave, starts the fade to Day at 1s and spawns the next wave at 2.5s. On the
    /// last wave only the camera target is cleared.
    /// </summary>
    public void BossStageFinished()
    {
        m_bossAI.GetComponentInChildren<CameraTarget>().IsPrimaryTarget = false;

        if (m_waveIndex < m_waves.Length)
        {
            UpdateHealthBars(false);
            m_state = State.FightWave;
            Invoke(nameof(EnterInvinciblePhase), 1.0f);
            Invoke(nameof(Trigger), 2.5f);
        }
    }

    /// <summary>
    /// Picks music, voice line and placements from m_goodEnding, then hands off to PlayEnding.
    /// </summary>
    void EndBossFight(AnimatedCamera a_previousCamera)
    {
        EndingPlacements endingSet = m_goodEnding ? m_placements.goodEnding : m_placements.badEnding;
        MusicManager.Instance.Replace(m_goodEnding ? m_goodEndMusic : m_badEndMusic);
        Voice.Instance.PostTrigger(m_goodEnding ? Voice.Trigger.KallasSecretGoodEnd : Voice.Trigger.KallasSecretBadEnd);
        StartCoroutine(PlayEnding(a_previousCamera, endingSet));
    }

    public bool IsLastFinisher()
    {
        return m_waveIndex >= m_waves.Length;
    }

    /// <summary>
    /// Returns true without playing anything unless the state is FinishBoss and both finisher
    /// cameras are set. Otherwise it starts a finisher camera and returns whether the left camera
    /// was chosen; the last finisher always returns false.
    /// </summary>
    public bool BossProneFinisherBegin()
    {
        if (m_state != State.FinishBoss || m_finisherCameraLeft == null || m_finisherCameraRight == null)
        {
            return true;
        }

        bool flipped = false;
        bool lastFinisher = m_waveIndex >= m_waves.Length;

        if (lastFinisher)
        {
            // Last finisher
            for (int i = 0; i < m_darkenLights.Count; i++)
            {
                m_darkenLights[i].enabled = false;
            }

            // The camera parent is reset to origin and turned 180° about Y, so the last finisher
            // camera plays from a fixed scene pose.
            m_placements.animatedCameraParent.position = Vector3.zero;
            m_placements.animatedCameraParent.rotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);

            WorldDarkenLight cameraLight;
            cameraLight = m_placements.animatedCameraParent.gameObject.AddComponent<WorldDarkenLight>();
            cameraLight.Radius = m_worldDarkenData.outro.radius;
            cameraLight.Exponent = m_worldDarkenData.outro.exponent;
            cameraLight.Strength = m_worldDarkenData.outro.strength;

            PositionActorsForFinisher();
            StartCoroutine(PlayFinisherCamera(m_placements.lastFinisher.animatedCamera, 0.0f, true));
        }
        else
        {
            // Normal finisher
            m_placements.animatedCameraParent.rotation = Quaternion.LookRotation((m_bossAI.transform.position - m_player.transform.position).normalized);
            m_placements.animatedCameraParent.position = Vector3.MoveTowards(m_bossAI.transform.position, m_player.transform.position, 0.3f);

            // Go right, unless the camera already looks from the right-hand side.
            Vector3 lookPos = Camera.main.transform.forward;
            lookPos.y = 0;
            lookPos.Normalize();

            Quaternion lookingXZPlane = Quaternion.LookRotation(m_placements.animatedCameraParent.right);
            Quaternion cameraXZPlane = Quaternion.LookRotation(lookPos);

            // If the camera's flattened forward lies within 90° of the parent's right axis, the
            // parent is turned to face its left instead and the left camera plays. For example, a
            // camera looking straight along the right axis gives 0° and picks the left camera.
            if (Quaternion.Angle(cameraXZPlane, lookingXZPlane) < 90)
            {
                lookingXZPlane = Quaternion.LookRotation(m_placements.animatedCameraParent.right * -1);
                flipped = true;
            }

            m_placements.animatedCameraParent.rotation = lookingXZPlane;

            StartCoroutine(PlayFinisherCamera(!flipped ? m_finisherCameraRight : m_finisherCameraLeft, 1.0f, false));
        }

        return flipped;
    }

    /// <summary>
    /// Turns off the NavMeshAgents so the warps hold, then places the player, Kallas, the dealer
    /// and each companion on the last-finisher spots. On the good ending the companions start their
    /// cinematic animation here.
    /// </summary>
    void PositionActorsForFinisher()
    {
        // Finisher cameras mucks with world state, so move first
        m_player.GetComponent<NavMeshAgent>().enabled = false;
        m_bossAI.GetComponent<NavMeshAgent>().enabled = false;
        m_dealerAI.GetComponent<NavMeshAgent>().baseOffset = 0.0f; // hack for movement with moving floor
        m_dealerAI.GetComponent<NavMeshAgent>().enabled = false;

        // Kallas's model scale is reset to one before the final staging.
        m_bossAI.GetComponent<Controller>().Model.transform.localScale = Vector3.one;

        MatchTransform(m_player.transform, m_placements.lastFinisher.player);
        MatchTransform(m_bossAI.transform, m_placements.lastFinisher.kallas);
        MatchTransform(m_dealerAI.transform, m_placements.lastFinisher.dealer);

        for (int i = 0; i < m_spawnedCompanions.Count; i++)
        {
            AI ai = m_spawnedCompanions[i];

            ai.GetComponent<NavMeshAgent>().enabled = false;
            CompanionRef companionRef = ai.Ref.GetComponent<CompanionRef>();

            if (companionRef == null)
            {
                continue;
            }

            Transform locationTrans = ai.transform;

            switch (companionRef.CompanionType)
            {
                case CompanionType.Ariadne:
                    locationTrans = m_placements.lastFinisher.ariadne;
                    break;
                case CompanionType.Colbjorn:
                    locationTrans = m_placements.lastFinisher.colbjorn;
                    break;
                case CompanionType.Estrella:
                    locationTrans = m_placements.lastFinisher.estrella;
                    break;
                case CompanionType.Malaclypse:
                    locationTrans = m_placements.lastFinisher.malaclypse;
                    break;
                default:
                    continue;
            }

            MatchTransform(ai.transform, locationTrans);

            if (m_goodEnding)
            {
                ai.GetComponent<Controller>().Animator.Trigger("CinematicGoodEnd");
            }
        }
    }

    /// <summary>
    /// Copies world position and rotation only; scale is left alone.
    /// </summary>
    void MatchTransform(Transform a_source, Transform a_target)
    {
        a_source.SetPositionAndRotation(a_target.position, a_target.rotation);
    }

    /// <summary>
    /// Instantiates the finisher camera under the parent and plays it, with game time at 0.4 during
    /// the ease-in. The waits use Game.RealTime, so the slow motion lasts a_easeInDuration in real
    /// seconds; with 0 the scale returns to 1 at once. The last finisher hands off to EndBossFight,
    /// while a normal one removes its camera, eases back over 0.5s and calls BossStageFinished.
    /// </summary>
    IEnumerator PlayFinisherCamera(AnimatedCamera a_camerPrefab, float a_easeInDuration, bool a_lastFinisher)
    {
        // Block forfeiting while playing the kallas finisher cutscene.
        BlockForfeit += 1;

        AnimatedCamera animatedCamera = Instantiate(a_camerPrefab);
        animatedCamera.transform.parent = m_placements.animatedCameraParent;
        animatedCamera.transform.localPosition = Vector3.zero;
        animatedCamera.transform.localRotation = Quaternion.identity;

        float delay = 0.5f;

        PlayerCamera cam = PlayerCamera.Instance;
        float oldEaseDuration = cam.EaseDuration;
        Game.Instance.TimeScale = 0.4f;
        cam.EaseDuration = a_easeInDuration;
        cam.FocalPointTransformOverride = cam.FocalPointFarTransform;
        StartCoroutine(animatedCamera.Play(this));

        if (a_lastFinisher)
        {
            // The last finisher shows PlayerInfoCard text, so we can't have the boss focal point. 
            m_bossAI.GetComponentInChildren<CameraTarget>().IsPrimaryTarget = false;
            (Game.Instance.GetGameState<GameState_Level_Play>() as GameState_Level_Play).PlayMenu.gameObject.SetActive(false);
        }

        float endTime = Game.RealTime + a_easeInDuration;

        while (Game.RealTime < endTime)
        {
            yield return null;
        }
        Game.Instance.TimeScale = 1.0f;

        while (animatedCamera.IsAnimating)
        {
            yield return null;
        }

        if (a_lastFinisher)
        {
            m_state = State.None;
            // EndBossFight starts PlayEnding, which raises BlockForfeit at once, so the count
            // never drops to zero between the finisher and the ending.
            cam.EaseDuration = oldEaseDuration;
            EndBossFight(animatedCamera);
        }
        else
        {
            if (PlayerCamera.Instance && animatedCamera.DontRemove)
            {
                PlayerCamera.Instance.Remove(animatedCamera);
            }

            m_state = State.FightWave;
            cam.EaseDuration = delay;
            // Waits 0.6s of real time for the camera to ease back before restoring the old ease
            // duration.
            endTime = Game.RealTime + delay + 0.1f;

            while (Game.RealTime < endTime)
            {
                yield return null;
            }

            cam.EaseDuration = oldEaseDuration;
            BossStageFinished();
        }

        BlockForfeit -= 1;
    }

    /// <summary>
    /// Started by the "stairs" trigger. It plays the intro camera focused on Kallas. After
    /// cathedralCombatTime it spawns wave 0 and moves the companions and then the player to the
    /// arena. Once the camera ends it hands control back and shows the wave HUD, with forfeits and
    /// input blocked until then.
    /// </summary>
    IEnumerator PlayCathedralIntro()
    {
        // Block forfeiting while playing cinematic.
        BlockForfeit += 1;

        Game.Instance.ActiveGameState.BlockInput = true;
        PlayerCamera.Instance.EaseDuration = OldCameraEaseDuration;

        TriggerVoice(Voice.Trigger.KallasIntro);
        TriggerEffect("cathedral_intro_start");
        EncounterMusicManager.Instance.StartCombatMusic();
        CombatEncounterDescriptor.Instance.CombatEncounterData.SuppressCompanionVoice = true;

        AnimatedCamera animatedCamera = Instantiate(m_introData.cathedralIntroCamera);
        animatedCamera.transform.parent = m_placements.animatedCameraParent;
        animatedCamera.transform.localPosition = Vector3.zero;
        animatedCamera.transform.localRotation = Quaternion.identity;
        
        PlayerCamera playerCamera = PlayerCamera.Instance;
        playerCamera.FocalPointTransformOverride = m_bossAI.transform;
        m_cameraCoroutine = StartCoroutine(animatedCamera.Play(this));

        yield return new WaitForSeconds(m_introData.cathedralCombatTime);
        Trigger();

        for (int i = 0; i < m_spawnedCompanions.Count; i++)
        {
            AI ai = m_spawnedCompanions[i];

            // Every spawned companion gets the arena stimulus, even one without a CompanionRef
            // that stays where it is.
            ai.GetComponent<Actor>().PostStimulus(new StimulusBossArena());
            CompanionRef companionRef = ai.Ref.GetComponent<CompanionRef>();
            if (companionRef == null)
            {
                continue;
            }
            Transform locationTrans = ai.transform;
            Model model = ai.GetComponent<Controller>().Model;

            switch (companionRef.CompanionType)
            {
                case CompanionType.Ariadne:
                    locationTrans = m_placements.arena.ariadne;
                    break;
                case CompanionType.Colbjorn:
                    locationTrans = m_placements.arena.colbjorn;
                    ToggleModelAttach(model, "sword", true);
                    ToggleModelAttach(model, "sword2", true);
                    break;
                case CompanionType.Estrella:
                    locationTrans = m_placements.arena.estrella;
                    ToggleModelAttach(model, "sword", true);
                    break;
                case CompanionType.Malaclypse:
                    locationTrans = m_placements.arena.malaclypse;
                    break;
                default:
                    continue;
            }

            MatchTransform(ai.transform, locationTrans);
            // The agent is re-enabled only after the warp, so navigation resumes from the arena
            // spot.
            ai.GetComponent<NavMeshAgent>().enabled = true;
        }

        // Hack to make sure the player is warped after all the companions - could cause collision if this happens out of lockstep
        NavMeshAgent playerNav = m_player.GetComponent<NavMeshAgent>();
        playerNav.enabled = false;
        // Only the position is set; the player keeps their current rotation.
        m_player.transform.position = m_placements.player.position;
        playerNav.enabled = true;

        float prevCamEase = 0.5f;
        float oldEaseDuration = playerCamera.EaseDuration;
        playerCamera.EaseDuration = prevCamEase;
        // Yielding the stored Coroutine waits until the intro camera has finished playing.
        yield return m_cameraCoroutine;
        yield return new WaitForSeconds(0.25f);

        playerCamera.FocalPointTransformOverride = null;
        Game.Instance.ActiveGameState.BlockInput = false;

        // Display the boss health bars again.
        CombatHUD encounterHUD = UI2D.Instance.CombatHUD;
        encounterHUD.ManualTransitionIn(CombatEncounter.Instance);
        UpdateHealthBars(false);

        // Waits out the 0.5s camera ease plus a margin before restoring the earlier ease duration.
        yield return new WaitForSeconds(prevCamEase + 0.1f);
        playerCamera.EaseDuration = oldEaseDuration;

        BlockForfeit -= 1;
    }

    /// <summary>
    /// timeDiff runs from 0 to 1 over cameraLerpDuration. Entering the boss phase it is used as it
    /// is, and leaving it is reversed. For example, leaving with a 1s duration, 0.25s in gives lerp
    /// 0.75, so the radii and pivots sit 75% of the way toward their boss values.
    /// </summary>
    IEnumerator ChangeCameraPhase(bool a_beginBossPhase)
    {
        float startTime = Time.time;
        float timeDiff = 0.0f;
        float lerpValue = 0.0f;

        CameraTarget kallasTarget = m_bossAI.GetComponentInChildren<CameraTarget>();
        CameraTarget playerTarget = m_player.GetComponentInChildren<CameraTarget>();

        while (timeDiff < 1.0f)
        {
            yield return null;

            timeDiff = Mathf.Clamp01((Time.time - startTime) / m_phaseTransitionData.cameraLerpDuration);
            lerpValue = a_beginBossPhase ? timeDiff : 1.0f - timeDiff;

            kallasTarget.Radius = Mathf.Lerp(m_phaseTransitionData.wave.kallasCamRadius, m_phaseTransitionData.boss.kallasCamRadius, lerpValue);
            playerTarget.Radius = Mathf.Lerp(m_phaseTransitionData.wave.playerCamRadius, m_phaseTransitionData.boss.playerCamRadius, lerpValue);

            for (int i = 0; i < m_phaseTransitionData.pivots.Length; i++)
            {
                CameraPivotPhaseData dataElement = m_phaseTransitionData.pivots[i];
                dataElement.pivot.Lerp(dataElement.waveConfig, dataElement.bossConfig, lerpValue);
            }
        }
    }

    /// <summary>
    /// Does nothing at all, not even the camera change, when the post effect is missing. Otherwise
    /// it enables the darken lights and fades the darkening in over 1.5s. The tint then ramps up
    /// over inDuration, the lighting switches to Night while tinted, the tint fades out over 0.2s
    /// and the camera moves to its boss settings.
    /// </summary>
    IEnumerator EnterNightPhase()
    {
        PostProcessBuffer postProcessBuffer = null;

        if (m_phasePostEffect == null)
        {
            yield break;
        }

        if (WorldDarken.Instance)
        {
            for (int i = 0; i < m_darkenLights.Count; i++)
            {
                m_darkenLights[i].enabled = true;
            }

            WorldDarken.Instance.enabled = true;
            postProcessBuffer = WorldDarken.Instance;
            // The fade runs on the darken buffer's own object, so StopPhaseTransition does not
            // stop it.
            postProcessBuffer.StartCoroutine(postProcessBuffer.FadeIn(1.5f, m_worldDarkenData.fadeIntensity));
        }

        // Tint everything red.
        m_phasePostEffect.OverlayColorContribution = 0.0f;
        m_phasePostEffect.OverlayColor = m_phaseTransitionData.tintColor;
        m_phasePostEffect.EnableOverlayColor = true;

        float startTime = Time.time;
        float lerpVal = 0.0f;

        while (lerpVal < 1.0f)
        {
            yield return null;

            lerpVal = Mathf.Clamp01((Time.time - startTime) / m_phaseTransitionData.inDuration);
            // For example, with tintContribution 0.6 and inDuration 0.5, 0.25s in the contribution
            // is 0.3.
            m_phasePostEffect.OverlayColorContribution = lerpVal * m_phaseTransitionData.tintContribution;
        }

        // Change lighting to dark.
        EnvironmentStateManager.Instance.ChangeState(EnvironmentStateType.Night);

        startTime = Time.time;
        lerpVal = 0.0f;

        while (lerpVal < 1.0f)
        {
            yield return null;

            lerpVal = Mathf.Clamp01((Time.time - startTime) / 0.2f);
            m_phasePostEffect.OverlayColorContribution = (1.0f - lerpVal) * m_phaseTransitionData.tintContribution;
        }

        m_phasePostEffect.EnableOverlayColor = false;

        yield return StartCoroutine(ChangeCameraPhase(true));

        m_phaseCoroutine = null;
    }

    /// <summary>
    /// Mirror of EnterNightPhase: it fades the darkening out, ramps the tint up over 0.2s, switches
    /// to Day under the tint and ramps it down over outDuration. It then disables the darken lights
    /// and returns the camera to its wave settings.
    /// </summary>
    IEnumerator LeaveNightPhase()
    {
        PostProcessBuffer postProcessBuffer = null;

        if (m_phasePostEffect == null)
        {
            yield break;
        }

        if (WorldDarken.Instance)
        {
            postProcessBuffer = WorldDarken.Instance;
            postProcessBuffer.StartCoroutine(postProcessBuffer.FadeOut(1.5f, true));
        }

        m_phasePostEffect.OverlayColor = m_phaseTransitionData.tintColor;
        m_phasePostEffect.EnableOverlayColor = true;

        float startTime = Time.time;
        float lerpVal = 0.0f;

        while (lerpVal < 1.0f)
        {
            yield return null;

            lerpVal = Mathf.Clamp01((Time.time - startTime) / 0.2f);
            m_phasePostEffect.OverlayColorContribution = lerpVal * m_phaseTransitionData.tintContribution;
        }

        // Sets the exact peak, since the ramp's last frame may land just short of it.
        m_phasePostEffect.OverlayColorContribution = m_phaseTransitionData.tintContribution;

        // Change lighting to bright.
        EnvironmentStateManager.Instance.ChangeState(EnvironmentStateType.Day);

        startTime = Time.time;
        lerpVal = 0.0f;

        while (lerpVal < 1.0f)
        {
            yield return null;

            lerpVal = Mathf.Clamp01((Time.time - startTime) / m_phaseTransitionData.outDuration);
            m_phasePostEffect.OverlayColorContribution = (1.0f - lerpVal) * m_phaseTransitionData.tintContribution;
        }

        m_phasePostEffect.EnableOverlayColor = false;

        for (int i = 0; i < m_darkenLights.Count; i++)
        {
            m_darkenLights[i].enabled = false;
        }

        yield return StartCoroutine(ChangeCameraPhase(false));

        m_phaseCoroutine = null;
    }

    public void StartCaravanSwitch()
    {
        // CancelInvoke with no arguments cancels every pending Invoke on this behaviour, including
        // scheduled calls to Trigger or EnterInvinciblePhase.
        CancelInvoke();
        Invoke(nameof(DoCaravanSwitch), m_introData.caravanSwitchTime);
    }

    void DoCaravanSwitch()
    {
        m_introData.caravanInterior.gameObject.SetActive(false);
        m_introData.caravanExterior.gameObject.SetActive(true);
    }

    public void TriggerEffect(string a_effect)
    {
        // Plays on this object's Model, which Init fetches, so it relies on Init having run.
        m_effectSet.Trigger(a_effect, m_model);
    }

    void TriggerVoice(Voice.Trigger a_trigger)
    {
        Voice voice = Voice.Instance;

        if (voice != null)
        {
            voice.PostTrigger(a_trigger);
        }
    }

    /// <summary>
    /// Speaks through the first spawned companion whose Companion component matches the type. If
    /// there is no voice system or no such companion, nothing plays.
    /// </summary>
    void TriggerCompanionVoice(CompanionType a_companionType, Voice.Trigger a_trigger)
    {
        Voice voice = Voice.Instance;
        if (voice == null)
        {
            return;
        }

        for (int i = 0; i < m_spawnedCompanions.Count; i++)
        {
            Companion companion = m_spawnedCompanions[i].GetComponent<Companion>();

            if (companion != null && companion.CompanionType == a_companionType)
            {
                voice.PostTrigger(a_trigger, companion);
                return;
            }
        }
    }

    /// <summary>
    /// The transition can never be skipped.
    /// </summary>
    public bool Skip { get { return false; } }

    /// <summary>
    /// Uses scaled Time.time, unlike the Game.RealTime waits in the finisher and ending coroutines.
    /// </summary>
    public IEnumerator WaitForSeconds(float a_time)
    {
        float timeStart = Time.time;

        while (Time.time - timeStart < a_time)
        {
            yield return null;
        }
    }

    public bool CanProceed { get { return true; } }

    /// <summary>
    /// Level trigger ids map to a stairs voice line per companion or to the cathedral intro.
    /// Unknown ids are ignored.
    /// </summary>
    public override void OnTrigger(string a_id)
    {
        switch (a_id)
        {
            case "vo_ari":
                TriggerCompanionVoice(CompanionType.Ariadne, Voice.Trigger.BossStairsAriadne);
                break;

            case "vo_col":
                TriggerCompanionVoice(CompanionType.Colbjorn, Voice.Trigger.BossStairsColbjorn);
                break;

            case "vo_est":
                TriggerCompanionVoice(CompanionType.Estrella, Voice.Trigger.BossStairsEstrella);
                break;

            case "vo_mal":
                TriggerCompanionVoice(CompanionType.Malaclypse, Voice.Trigger.BossStairsMalaclypse);
                break;

            case "stairs":
                StartCoroutine(PlayCathedralIntro());
                break;
        }
    }

    // debug
    [UnityEngine.ContextMenu("Play Bad End")]
    public void PlayBadEnd()
    {
        // Inspector shortcut that acts only while GameState_Level_Play is the active state.
        // PlayGoodEnd has the same guard.
        if (!(Game.Instance.ActiveGameState is GameState_Level_Play))
        {
            return;
        }

        m_goodEnding = false;
        StartCoroutine(CheatEndFight());
    }

    [UnityEngine.ContextMenu("Play Good End")]
    public void PlayGoodEnd()
    {
        if (!(Game.Instance.ActiveGameState is GameState_Level_Play))
        {
            return;
        }

        m_goodEnding = true;
        StartCoroutine(CheatEndFight());
    }

    /// <summary>
    /// Skips the cinematics. It saves the chosen ending, completes the challenge and fades to black
    /// over 1s, then reports completion as PlayEnding does, but without blocking forfeits or input.
    /// </summary>
    IEnumerator CheatEndFight()
    {
        (Game.Instance.GetGameState<GameState_Level_Play>() as GameState_Level_Play).PlayMenu.gameObject.SetActive(false);

        BossBattleHelper.Instance.SaveEnding(m_goodEnding);
        CompleteChallenge(Challenge.StatusType.SuccessToken);

        float fadeAmount = 1.0f;
        float myTime = Time.time + 1.0f;
        PlayerCamera.Instance.CameraFadeComponent.FadeToColor(Color.black, fadeAmount);

        while (Time.time < myTime)
        {
            yield return null;
        }

        if (ChallengeManager.OnChallengeCompleted != null)
        {
            ChallengeManager.OnChallengeCompleted(Challenge.Instance);
        }

        // Update user presence to show complete.
        ProfileManager.Instance.SetCurrentGamePresence();

        // Let the game state know we've completed.
        CombatEncounter encounter = CombatEncounter.Instance;
        encounter.Complete(new CombatEncounter.CompleteContext { Success = true });
    }
}
