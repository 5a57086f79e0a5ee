using UnityEngine;
using System.Collections;
using Fentera;
using Fentera.Quality;
using Fentera.Cameras;
using Fentera.GC;
using Fentera.Platform;
using Fentera.Settings;

/// <summary>
/// Startup state. A dev run only loads the profile, mods, player and settings, then goes straight
/// to GameState_Level_In. A normal launch also builds the start screen and signs in, then goes to
/// GameState_StartScreen.
/// </summary>
public class GameState_Init : GameState
{
    [SerializeField]
    private Menu m_startScreenInitMenu;

    [SerializeField]
    private Menu m_startScreenLoadingMenu;

    [SerializeField] 
    private Dialogue m_signedOutDialoguePrefab;

    private bool m_isSignedIn;
    /// <summary>
    /// Set by the sign-in handler when a sign-in fails, and polled once per frame by the sign-in
    /// loop in Startup.
    /// </summary>
    private bool m_reattemptSignIn;
 
    protected override void OnEnter()
    {
        StartCoroutine(Startup());
    }

    protected override void OnExit()
    {
        // Only a normal launch pushes the start screen menus, so a dev run has nothing on the
        // primary stack to pop.
        if(!Game.IsDevRun)
        {
            MenuManager.Instance.PopAll(MenuManager.StackPriority.Primary);
        }
    }

    /// <summary>
    /// Does nothing if the loader scene isn't loaded. If UnloadSceneAsync returns null, this
    /// finishes at once without waiting.
    /// </summary>
    private IEnumerator UnloadLoaderScene()
    {
        if (UnityEngine.SceneManagement.SceneManager.GetSceneByName("loader").isLoaded)
        {
            AsyncOperation sceneUnloaded = UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("loader");
            if (sceneUnloaded != null)
            {
                while (!sceneUnloaded.isDone)
                {
                    yield return null;
                }
            }
        }
    }

    private IEnumerator Startup()
    {
        if(!Game.IsDevRun) 
        {
            //set up our UI scene to be the active scene so that our UI elements get placed there
            UnityEngine.SceneManagement.Scene uiScene = UnityEngine.SceneManagement.SceneManager.GetSceneByName("UI");
            UnityEngine.SceneManagement.SceneManager.SetActiveScene(uiScene);
        }

        //instantiate our global singletons.  this needs to be in a coroutine because the full scene (including the dungeon scene) is
        //not actually visible until after a frame after the scene is activated
        yield return null;

        Game.Instance.InstantiateSingletons();
        Game.Instance.InstantiateGlobalPlatformSingletons();
        Game.Instance.InstantiateGlobalSingletons();

        // Wait for the asset manager to exist and finish loading
        while(AssetManager.Instance == null || AssetManager.Instance.IsLoading)
        {
            yield return null;
        }

        if (Game.IsDevRun)
        {
            ProfileManager.Instance.LoadAsync();

            while (ProfileManager.Instance.IsProfileLoaded == false)
            {
                yield return null;
            }

            // A null collection means no profiles exist, so reset. Otherwise use the first filled
            // slot.
            if (ProfileManager.Instance.ProfileCollection == null)
            {
                ProfileManager.Instance.Reset();
            }
            else
            {
                int slot = ProfileUtils.GetFirstFilledSlot(ProfileManager.Instance.ProfileCollection);
                ProfileManager.Instance.SetPlayerProfile(slot);
            }

            // Mod assets load after the profile is chosen and before Player.Init.
            yield return StartCoroutine(AssetManager.Instance.LoadModAssets());

            Player.Instance.Init();

            if (SettingsManager.Instance)
            {
                SettingsManager.Instance.Initialize();
                SettingsManager.Instance.LoadSettings(true);
            }
        }
        else
        {
            //if we're starting the game and not rerunning it from inside the editor, we don't want to let the player see the main menu until we're done
            //initializing
            while (!MenuManager.Instance.Push(m_startScreenInitMenu))
            {
                yield return null;
            }

            //transition the start screen to our starting state
            yield return null;
            if (UIModels.Instance != null)
            {
                UIModels.Instance.Hide();
            }
            
            // Disable 3D UI, will be reenabled in loadscreen controller code
            UI3D.Instance.UICamera.cachedCamera.enabled = false;

            //wait for the start menu to initialize before starting the loading process
            while (MenuManager.Instance.IsTransitioning)
            {
                yield return null;
            }

            //preload elements of our main menu that need to be loaded before we show it
            yield return StartCoroutine(StartScreenController.Instance.Preload());

            //unload the loader scene
            yield return StartCoroutine(UnloadLoaderScene());

            //when the load is complete, garbage collect and show the main menu
            GarbageCollectionManager.InvokeGarbageCollector();

            StartScreenController.Instance.Display();

            //push the loading screen onto the menu stack
            while (!MenuManager.Instance.Push(m_startScreenLoadingMenu))
            {
                yield return null;
            }

            IPlatform platform = PlatformLocator.GetCurrentPlatform();
            ConfigureSignOutHandling();

            //wait for the platform to initialize before proceeding
            while(platform.PlatformInitialized == false || platform.PerformingAsyncIO == true)
            {
                yield return null;
            }

            // This clears both sign-in flags before subscribing, so stale results from an earlier
            // attempt can't end the loop below.
            AttemptSignIn();

            //wait for the platform to sign in and initialize before proceeding
            while(m_isSignedIn == false)
            {
                //if we can't sign in or initialize, let the player know.  when they leave that menu, try to initialize again.
                if(m_reattemptSignIn == true)
                {
                    AttemptSignIn();
                }

                yield return null;
            }

            //wait for any async gets to finish
            ProfileManager profileManager = ProfileManager.Instance;

            // The profile load only starts once the player is signed in.
            profileManager.LoadAsync();

            while (profileManager.IsProfileLoaded == false)
            {
                yield return null;
            }

            //initialize our settings
            if (SettingsManager.Instance)
            {
                SettingsManager.Instance.Initialize();
            }

            //load our quality settings.
            //forcing it to be loaded before we show the main menu
            if (QualitySettingsManager.Instance)
            {
                QualitySettingsManager.Instance.LoadSettings(true, true);
            }

            //load our control bindings
            if (InputManager.Instance)
            {
                InputManager.Instance.LoadBindings();
            }

            // Only create the player if none exists yet.
            if(Player.Instance == null)
            {
                Game.Instance.InstantiatePlayer();
            }

            yield return null;

            // A new game has no save to restore, so this only runs for an existing profile
            // collection.
            if (!ProfileUtils.IsNewGame(ProfileManager.Instance.ProfileCollection))
            {
                ProfileManager.Instance.LoadMostRecentSave();
                Debug.Log("Most recent save loaded.  Slot " + ProfileManager.Instance.SaveSlot);
            }

            yield return StartCoroutine(AssetManager.Instance.LoadModAssets());

            bool inEditor = false;
            if (inEditor == false)
            {
                // Wait for the camera to finish blurring in etc.
                yield return new WaitForSeconds(0.5f);

                StartScreenController.Instance.OnProfileReady();
            }
        }

        yield return null;

        // Both paths reach this point, after the profile, settings and mods are loaded.
        Game.Instance.LoadAdditiveLevels();

        yield return null;

        //set the active game state
        if (Game.IsDevRun)
        {
			Game.Instance.SetActiveGameState<GameState_Level_In>();
        }
        else
        {
            Game.Instance.SetActiveGameState<GameState_StartScreen>();
        }
    }

    /// <summary>
    /// Each call subscribes a fresh handler that removes itself on its first callback, so repeated
    /// attempts never stack handlers on OnSignIn.
    /// </summary>
    private void AttemptSignIn()
    {
        IPlatform platform = PlatformLocator.GetCurrentPlatform();
        m_isSignedIn = false;
        m_reattemptSignIn = false;

        // Assigned null first so the lambda can refer to itself and unsubscribe.
        PlatformUserDelegate handler = null;

        handler = (a_successful, a_message) =>
        {
            platform.OnSignIn -= handler;
            if(a_successful == true)
            {
                m_isSignedIn = true;
                m_reattemptSignIn = false;
            }
            else
            {
                m_isSignedIn = false;
                m_reattemptSignIn = true;
            }
        };

        //if we sign in or we don't, either way let the player know
        platform.OnSignIn += handler;

        platform.SignIn();
    }

    /// <summary>
    /// Subscribed once per Startup and never removed. The scene is only cleared when the sign-out
    /// reports success.
    /// </summary>
    private void ConfigureSignOutHandling()
    {
        IPlatform platform = PlatformLocator.GetCurrentPlatform();

        //clear the scene when our platform signs out
        PlatformUserDelegate sceneClearHandler = (a_successful, a_message) =>
        {
            if(a_successful == true)
            {
                Game.Instance.ClearScene();
            }
        };

        platform.OnSignOut += sceneClearHandler;
    }
}
