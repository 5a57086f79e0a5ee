using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The engine's part of the boot: the objects of the boot scenes and the prefabs they name, built
/// in code as the scenes would hold them, then the frame loop run until the game reaches its start
/// screen. The boot scene (the first scene) holds the Game object with a child object for each game
/// state; "UI" holds the menu manager, the menus the boot pushes and the interface singletons;
/// "start_scene" holds the start screen; "loader" is the loading scene that GameState_Init unloads.
/// The singletons that Game instantiates are prefabs. Art and content are missing: where a field
/// needs an object, it gets a blank one (an empty object, a bare component).
/// </summary>
public static class Boot
{
    public const string UISceneName = "UI";
    public const string StartSceneName = "start_scene";
    public const string LoaderSceneName = "loader";

    private static readonly List<string> s_statesEntered = new List<string>();

    /// <summary>
    /// The names of the game states entered, in order.
    /// </summary>
    public static List<string> StatesEntered
    {
        get { return s_statesEntered; }
    }

    public static bool IsAtStartScreen
    {
        get { return Game.Instance != null && Game.Instance.ActiveGameState is GameState_StartScreen; }
    }

    /// <summary>
    /// Loads the boot scenes with their objects. The game starts on the next frame (Game.Start).
    /// </summary>
    public static Game Build()
    {
        s_statesEntered.Clear();
        BundlePlaceholders.Register();

        UnityEngine.SceneManagement.Scene bootScene = SceneManager.GetActiveScene();
        SceneManager.LoadScene(UISceneName, LoadSceneMode.Additive);
        SceneManager.LoadScene(StartSceneName, LoadSceneMode.Additive);
        SceneManager.LoadScene(LoaderSceneName, LoadSceneMode.Additive);
        // The loads finish at the end of the frame.
        EngineLoop.RunFrame();

        SceneManager.SetActiveScene(SceneManager.GetSceneByName(UISceneName));
        UIScene ui = UIScene.Build();

        SceneManager.SetActiveScene(SceneManager.GetSceneByName(StartSceneName));
        StartScene.Build();

        SceneManager.SetActiveScene(bootScene);
        Game game = BuildGame(ui);

        SceneLoader.Load();

        game.OnGameStateEntered += OnGameStateEntered;
        return game;
    }

    /// <summary>
    /// Runs frames until the game is at its start screen; false if it isn't there after a_maxFrames.
    /// </summary>
    public static bool RunToStartScreen(int a_maxFrames)
    {
        for (int i = 0; i < a_maxFrames && !IsAtStartScreen && !EngineLoop.QuitRequested; i++)
        {
            EngineLoop.RunFrame();
        }
        return IsAtStartScreen;
    }

    private static void OnGameStateEntered(GameState a_state)
    {
        string name = a_state.GetType().Name;
        s_statesEntered.Add(name);
        Console.WriteLine("state: " + name);
    }

    #region Boot scene

    /// <summary>
    /// The Game object, its game states (one child object each, all of the game's GameState
    /// classes) and the prefabs it instantiates.
    /// </summary>
    private static Game BuildGame(UIScene a_ui)
    {
        GameObject gameObject = SceneLoader.Root("Game");
        Game game = SceneLoader.Add<Game>(gameObject);

        List<GameState> states = new List<GameState>();
        IEnumerable<Type> stateTypes = typeof(GameState).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(GameState)) && !t.IsAbstract);
        foreach (Type type in stateTypes.OrderBy(t => t.Name))
        {
            GameObject stateObject = SceneLoader.Child(gameObject, type.Name);
            // A state's object is active only while it is the game's state.
            stateObject.SetActive(false);
            states.Add((GameState)SceneLoader.Add(stateObject, type));
        }

        GameState_Init init = states.OfType<GameState_Init>().Single();
        SceneLoader.Set(init, "m_startScreenInitMenu", a_ui.StartScreenInitMenu);
        SceneLoader.Set(init, "m_startScreenLoadingMenu", a_ui.StartScreenLoadingMenu);

        GameState_StartScreen startScreen = states.OfType<GameState_StartScreen>().Single();
        SceneLoader.Set(startScreen, "m_idleMenu", a_ui.StartScreenIdleMenu);
        SceneLoader.Set(startScreen, "m_readyMenu", a_ui.StartScreenReadyMenu);
        SceneLoader.Set(startScreen, "m_outMenu", a_ui.StartScreenOutMenu);

        SceneLoader.Set(game, "m_gameStates", states.ToArray());
        SceneLoader.Set(game, "m_initialGameState", init);
        SceneLoader.Set(game, "m_playerPrefab", Prefabs.Player());
        SceneLoader.Set(game, "m_singletonPrefabs", new GameObject[] { Prefabs.AssetBundleManager() });
        SceneLoader.Set(game, "m_globalSingletonPrefabs", Prefabs.GlobalSingletons());

        // The desktop platform service is Steam (see PlatformLocator). No platform symbol is
        // defined in this build, so Game.GetPlatform() answers None: the descriptor names that.
        Game.PlatformDescriptor platform = new Game.PlatformDescriptor();
        platform.platform = Game.GetPlatform();
        platform.singletons = new GameObject[] { Prefabs.SteamPlatform() };
        SceneLoader.Set(game, "m_globalPlatformSingletonPrefabs", new Game.PlatformDescriptor[] { platform });

        // The managers beside the Game object that the profile state reaches. Their content (the
        // challenge and shard types, the card templates and art) is missing, so they hold none.
        SceneLoader.Add<ChallengeManager>(SceneLoader.Root("ChallengeManager"));
        SceneLoader.Add<ShardManager>(SceneLoader.Root("ShardManager"));
        SceneLoader.Add<CardManager>(SceneLoader.Root("CardManager"));

        return game;
    }

    #endregion
}
