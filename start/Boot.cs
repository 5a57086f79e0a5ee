using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The engine's part of the boot: the objects of the boot scenes and the prefabs they name, built
/// in code as the scenes would hold them when they load, then the frame loop run until the game
/// reaches its start screen. The boot scene holds the Game object with a child object for each game
/// state; "UI" holds the menu manager, the menus the boot pushes and the interface singletons;
/// "start_scene" holds the start screen; "loader" is the base scene, which GameState_Init unloads.
/// When the game loads the base scene again (a restart, GameResetHelper), the other boot scenes are
/// loaded with it and their objects built again, as at the boot. The singletons that Game
/// instantiates are prefabs. Art and content are missing: where a field needs an object, it gets a
/// blank one (an empty object, a bare component).
/// </summary>
public static class Boot
{
    public const string BootSceneName = "boot";
    public const string UISceneName = "UI";
    public const string StartSceneName = "start_scene";
    public const string LoaderSceneName = "loader";

    private static readonly string[] k_sceneNames = { BootSceneName, UISceneName, StartSceneName, LoaderSceneName };

    private static readonly List<string> s_statesEntered = new List<string>();

    /// <summary>
    /// The names of the game states entered, in order, from the boot on.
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
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
        LoadScenes();
        // The loads finish at the end of the frame, and the scenes' objects are built then.
        EngineLoop.RunFrame();
        return Game.Instance;
    }

    /// <summary>
    /// Loads (additively) the boot scenes that are not loaded.
    /// </summary>
    private static void LoadScenes()
    {
        foreach (string name in k_sceneNames)
        {
            if (!SceneManager.GetSceneByName(name).isLoaded)
            {
                SceneManager.LoadScene(name, LoadSceneMode.Additive);
            }
        }
    }

    /// <summary>
    /// The base scene loaded on its own brings the other boot scenes; once they are all loaded,
    /// their objects are built.
    /// </summary>
    private static void OnSceneLoaded(UnityEngine.SceneManagement.Scene a_scene, LoadSceneMode a_mode)
    {
        if (a_scene.name == LoaderSceneName && a_mode == LoadSceneMode.Single)
        {
            LoadScenes();
        }
        else if (k_sceneNames.Contains(a_scene.name) && k_sceneNames.All(n => SceneManager.GetSceneByName(n).isLoaded))
        {
            BuildScenes();
        }
    }

    private static void BuildScenes()
    {
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(UISceneName));
        UIScene ui = UIScene.Build();

        SceneManager.SetActiveScene(SceneManager.GetSceneByName(StartSceneName));
        StartScene.Build();

        SceneManager.SetActiveScene(SceneManager.GetSceneByName(BootSceneName));
        Game game = BuildGame(ui);

        SceneLoader.Load();

        game.OnGameStateEntered += OnGameStateEntered;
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
    /// classes; the profile state with its profile update dialogue) and the prefabs it instantiates.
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

        GameState_Profile profile = states.OfType<GameState_Profile>().Single();
        SceneLoader.Set(profile, "m_profileUpdateDialoguePrefab", Widgets.Dialogue("ProfileUpdateDialogue", "Ok"));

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
        // challenge and shard types, the card art) is missing, so they hold none.
        SceneLoader.Add<ChallengeManager>(SceneLoader.Root("ChallengeManager"));
        SceneLoader.Add<ShardManager>(SceneLoader.Root("ShardManager"));
        CardManager();

        return game;
    }

    /// <summary>
    /// The card manager with the parts beside it on its object: its card frames (one blank frame,
    /// a pooled bare model with its collider carrying the card template, for every kind of card:
    /// the frames are art) and its rarity appearances (none); its common traits (the high score
    /// ones) link the blank trait.
    /// </summary>
    public static CardManager CardManager()
    {
        GameObject gameObject = SceneLoader.Root("CardManager");
        CardManagerTemplates templates = SceneLoader.Add<CardManagerTemplates>(gameObject);
        CardManager cardManager = SceneLoader.Add<CardManager>(gameObject);
        SceneLoader.Set(cardManager, "m_rarityAppearances", SceneLoader.Add<CardManagerRarityAppearances>(gameObject));
        SceneLoader.Set(cardManager, "m_highScoreCardTrait", CommonTrait());
        SceneLoader.Set(cardManager, "m_highScoreShortCardTrait", CommonTrait());

        GameObject frame = SceneLoader.Prefab("CardFrame");
        Model model = SceneLoader.Add<Model>(frame);
        SceneLoader.Add<Animator>(frame);
        SceneLoader.Add<BoxCollider>(frame);
        SceneLoader.Set(SceneLoader.Add<AnimatedProp>(frame), "m_model", model);
        CardTemplate template = SceneLoader.Add<CardTemplate>(frame);
        // The frame definitions are structs: each is set on a copy, put back.
        foreach (FieldInfo field in typeof(CardManagerTemplates).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
        {
            if (field.FieldType.IsValueType && field.FieldType.GetField("Template") != null)
            {
                object definition = field.GetValue(templates);
                SceneLoader.Set(definition, "Template", template);
                field.SetValue(templates, definition);
            }
        }
        return cardManager;
    }

    /// <summary>
    /// A card trait linking the blank trait of the bundles.
    /// </summary>
    private static Card.CardTrait CommonTrait()
    {
        TraitLink link = new TraitLink();
        link.m_id = BundlePlaceholders.CommonTrait;
        link.m_assetGuid = BundlePlaceholders.CommonTrait;
        return new Card.CardTrait { TraitLink = link };
    }

    #endregion
}
