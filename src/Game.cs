using System;
using System.Collections.Generic;
using System.Linq;
using Fentera;
using Action = System.Action;
using Fentera.BugReporter;
using Fentera.Data;
using Fentera.Platform;
using NodeCanvas.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;

public class IgnorableException : Exception
{
    public IgnorableException() { }

    public IgnorableException(string message) : base(message) { }

    public IgnorableException(string message, Exception inner) : base(message, inner) { }
}

public class Game : MonoBehaviour
{
    public enum Platform
    {
        None = 0,
        Editor = 1,
        Steam = 2,
        iOS = 3,
        GooglePlay = 4,
        Amazon = 5,
        XBoxOne = 6,
        PS4 = 7,
        Standalone = 8,
        UWP = 9,
        Switch = 10,
        GOG = 11,
        WeGame = 12
    }
    
    #region Serializable Classes
    [Serializable]
    public class PlatformDescriptor
    {
        public Game.Platform platform;
        public GameObject[] singletons;
    }
    #endregion

    public delegate void GameStateDelegate(GameState a_state);

    [SerializeField] Player m_playerPrefab;
    [SerializeField] string[] m_additiveLevels;

    [SerializeField] GameObject[] m_singletonPrefabs;
    [SerializeField] GameObject[] m_globalSingletonPrefabs;
    [SerializeField] public PlatformDescriptor[] m_globalPlatformSingletonPrefabs;

    [SerializeField] GameState[] m_gameStates;
    [SerializeField] GameState m_initialGameState;

    private static Game m_instance;

    private float m_timeScale = 1.0f;

    private GameStateDelegate m_onGameStateEntered;
    private GameStateDelegate m_onGameStateExited;
    private GameState m_activeGameState;
    public static Action OnStaticReset;
    #region Accessors
    public static bool IsDevRun = false;
    
    public static Game Instance { get => m_instance; }

    public Player PlayerPrefab { get => m_playerPrefab; }

    public GameStateDelegate OnGameStateEntered { get => m_onGameStateEntered; set => m_onGameStateEntered = value; }

    public GameStateDelegate OnGameStateExited { get => m_onGameStateExited; set => m_onGameStateExited = value; }

    public GameState[] GameStates { get => m_gameStates; }

    public GameState ActiveGameState
    {
        get => m_activeGameState;
        set
        {
            if (m_activeGameState != null && m_activeGameState == value)
            {
                Debug.LogException(new Exception("Trying to set the same state twice: " + m_activeGameState.name));
            }

            if (m_activeGameState != null)
            {
                if (m_onGameStateExited != null)
                {
                    m_onGameStateExited(m_activeGameState);
                }

                m_activeGameState.Exit();
                m_activeGameState.gameObject.SetActive(false);
            }
            
            m_activeGameState = value;
            
            if (m_activeGameState != null)
            {
                m_activeGameState.gameObject.SetActive(true);
                m_activeGameState.Enter();

                if (m_onGameStateEntered != null)
                {
                    m_onGameStateEntered(m_activeGameState);
                }
            }
        }
    }

    public float TimeScale
    {
        get
        {
            return m_overrideTimeScale != null ? (float)m_overrideTimeScale : m_timeScale;
        }
        set
        {
            float amount = Mathf.Max(0, value);

            m_timeScale = amount;

            if (MenuManager.Instance == null || !MenuManager.Instance.Paused)
            {
                Time.timeScale = m_overrideTimeScale != null ? (float)m_overrideTimeScale : amount;
            }
        }
    }

    public float OverrideTimeScale
    {
        set
        {
            float amount = Mathf.Max(0, value);

            m_overrideTimeScale = amount;

            if (MenuManager.Instance == null || !MenuManager.Instance.Paused)
            {
                Time.timeScale = amount;
            }
        }
    }

    public void ClearOverrideTimeScale()
    {
        m_overrideTimeScale = null;
        TimeScale = m_timeScale;
    }

    #endregion
    
    #region Lifecycle Functions

    private void Awake()
    {
        m_instance = this;

        BugReporterUtils.OnAdditionalDataCollectionEvent += OnBugReportDataCollectionEvent;
    }

    private void OnDestroy()
    {
        m_instance = null;

        Time.timeScale = 1.0f;
        
        BugReporterUtils.OnAdditionalDataCollectionEvent -= OnBugReportDataCollectionEvent;
    }

    private void Start()
    {
        // disable all game states
        foreach (var state in m_gameStates)
        {
            state.gameObject.SetActive(false);
        }

        // set our initial state to boot
        ActiveGameState = m_initialGameState;
    }

    float m_realTime;
    float m_lastRealtimeSinceStartup;
    
    float? m_overrideTimeScale;

    void Update()
    {
        // track real realtime with pauses
        if (MenuManager.Instance == null || !MenuManager.Instance.Paused)
        {
            float realtimeSinceStartup = Time.realtimeSinceStartup;

            float dt = realtimeSinceStartup - m_lastRealtimeSinceStartup;

            m_lastRealtimeSinceStartup = realtimeSinceStartup;

            m_realTime += dt;
        }
        else
        {
            m_lastRealtimeSinceStartup = Time.realtimeSinceStartup;
        }
    }

    public static float RealTime
    {
        get
        {

            if (m_instance)
            {
                return m_instance.m_realTime;
            }
            else
            {
                return Time.realtimeSinceStartup;
            }
        }
    }

    #endregion

    public static Platform GetPlatform()
    {
#if UNITY_EDITOR
        return Platform.Editor;
#elif UNITY_STANDALONE_WIN

        return Platform.Steam;

#elif UNITY_STANDALONE_OSX

        return Platform.Steam;

#elif UNITY_IOS

        return Platform.iOS;

#elif UNITY_ANDROID

        return Platform.GooglePlay;
        
#elif UNITY_SWITCH

        return Platform.Switch;

#elif UNITY_PS4

        return Platform.PS4;

#elif UNITY_XBOXONE

        return Platform.XBoxOne;

#elif UNITY_WSA && ENABLE_WINMD_SUPPORT

        return Platform.UWP;

#else

        return Platform.None;

#endif
    }

    public void SetActiveGameState<T>() where T : GameState
    {
        foreach (var state in m_gameStates)
        {
            if (state is T)
            {
                ActiveGameState = state;
                break;
            }
        }
    }
    
    public GameState GetGameState<T>() where T : GameState
    {
        foreach (var state in m_gameStates)
        {
            if (state is T)
            {
                return state;
            }
        }

        return null;
    }

    public void LoadAdditiveLevels()
    {
        foreach (var levelName in m_additiveLevels)
        {
            SceneManager.LoadScene(levelName, LoadSceneMode.Additive);
        }
    }
    
    public void InstantiateSingletons()
    {
        foreach (var singletonPrefab in m_singletonPrefabs)
        {
            Instantiate(singletonPrefab);
        }
    }

    public static void InstantiateSingletons(GameObject[] a_singletons)
    {
        foreach (var singletonPrefab in a_singletons)
        {
            if (!singletonPrefab)
            {
                Debug.LogError("Null global singleton");
                continue;
            }

            IGlobalSingleton globalSingleton = singletonPrefab.GetComponent(typeof(IGlobalSingleton)) as IGlobalSingleton;

            if (globalSingleton == null)
            {
                Debug.LogError("Unable to instantiate " + singletonPrefab.name, singletonPrefab);
                continue;
            }

            if (globalSingleton.HasInstance)
            {
                Debug.LogWarning("Not creating global singleton " + singletonPrefab.name + " twice", singletonPrefab);
                continue;
            }

            GameObject go = Instantiate(singletonPrefab);
            DontDestroyOnLoad(go);
        }
    }

    public void InstantiateGlobalSingletons()
    {
        InstantiateSingletons(m_globalSingletonPrefabs);
    }

    public void InstantiateGlobalPlatformSingletons()
    {
        InstantiateGlobalPlatformSingletons(m_globalPlatformSingletonPrefabs);
    }

    public static void InstantiateGlobalPlatformSingletons(Game.PlatformDescriptor[] a_platformSingletons)
    {
        Game.Platform platform = Game.GetPlatform();
        Debug.Log("Current platform " + platform.ToString());

        for (int i = 0; i < a_platformSingletons.Length; i++)
        {
            if (a_platformSingletons[i].platform == platform)
            {
                InstantiateSingletons(a_platformSingletons[i].singletons);
            }
        }
    }

    public void InstantiatePlayer()
    {
        Instantiate(m_playerPrefab);
    }

    public void Forfeit()
    {
        Player.Instance.SetPendingDeath(PlayerDeathType.Forfeit);

        var activeGameState = Instance.ActiveGameState;

        if (activeGameState is GameState_Level_In ||
            activeGameState is GameState_Level_Play ||
            activeGameState is GameState_Level_Pause ||
            activeGameState is GameState_Level_Out)
        {
            if(CombatEncounter.Instance != null)
            {
                CombatEncounter.Instance.Fail();
            }
        }
        else
        {
            Player.Instance.TryEndRun();
        }
    }

    public void Restart()
    {
        IPlatform platform = PlatformLocator.GetCurrentPlatform();
        PlatformProfileDelegate handler = null;
        handler = delegate (bool a_successful, string a_message, ProfileCollectionData a_data)
        {
            ClearScene();

            platform.OnProfileDeleted -= handler;
        };

        platform.OnProfileDeleted += handler;
        platform.DeleteProfileAsync();
    }

    public void ClearScene()
    {
        UnityEngine.Object[] objs = FindObjectsOfType(typeof(GameObject));

        for (int i = objs.Length - 1; i >= 0; i--)
        {
            Destroy(objs[i]);
        }

        GameState_Map.FirstChallengeRun = false;

        Encounter.EncounterStack.Clear();
        Encounter.QueuedEncounterCards.Clear();

        CombatEncounter.CombatEncounterEvents.Instance.Dispose();

        Card.StaticReset();
        CardContainer.StaticReset();
        CardAppearance.StaticReset();

        DebugManager.StaticReset();
        BBParameterEnumerator.StaticReset();

        UISelection.StaticReset();

        Analytics.StaticReset();
        Adventure.StaticReset();
        
        if (OnStaticReset != null)
        {
            OnStaticReset();
            OnStaticReset = null;
        }

        SceneManager.LoadScene("empty");

        GameObject resetObj = new GameObject("GameResetHelper");

        GameResetHelper helper = resetObj.AddComponent<GameResetHelper>();

        DontDestroyOnLoad(resetObj);

        helper.Reset();
    }

    private Dictionary<string, string> OnBugReportDataCollectionEvent()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();

        data.Add("Active Game State", ActiveGameState.name);

        if (Challenge.Instance != null)
        {
            data.Add("Active Challenge", Challenge.Instance.name);
        }

        if (Encounter.Instance != null)
        {
            data.Add("Active Encounter", Encounter.Instance.name);

            Graph graph = Encounter.Instance.graph;
            Node node = graph.allNodes.FirstOrDefault(n => n.status == NodeCanvas.Status.Running);

            if (node != null)
            {
                data.Add("Active Node", node.name + " (" + node.ID + ")");
            }
        }

        return data;
    }
}
