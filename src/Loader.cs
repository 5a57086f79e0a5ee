using System;
using System.Collections;
using UnityEngine;

//====================================================
/// <summary>
/// Loads in initial scenes, games + logos e.t.c.
/// </summary>
public class Loader : MonoBehaviour
{
    [SerializeField] private Scene         m_uiScene;                                 //!< Scene for ui
    [SerializeField] private Scene         m_cardTableScene;                          //!< The card table scene
    [SerializeField] private Scene         m_startScene;                              //!< First scene with menus
    [SerializeField] private Menu          m_loadingMenu;                             //!< Loading menu to display once logos displayed
    [SerializeField] private GameObject[]  m_globalSingletonPrefabs;                  //!< All persistent singleton prefabs
    [SerializeField] private Game.PlatformDescriptor[] m_globalPlatformSingletonPrefabs;
    [SerializeField] private UICamera      m_uiCamera;                                //!< UI camera so we can switch off
    [SerializeField] private MenuManager   m_loaderMenuManager;                       //!< Menu manager for logo splash screens
    [SerializeField] private UIPanel m_chineseHealthWarning;

    private int                m_splashIndex;                                       //!< Current loading scene we are on
    private Menu               m_currentSplashMenu;                                 //!< Currently showing splash menu
    private float              m_menuTimer;                                         //!< Interval timer to next splash menu
    private SplashPlatform     m_currentPlatform;
    private AssetBundleLoadLevelOperation m_uiSceneLoadOperation;
    private AssetBundleLoadLevelOperation m_startSceneLoadOperation;
    private bool               m_transitionComplete;

    [SerializeField] private System.Collections.Generic.List< SplashMenu > m_splashSequence = new System.Collections.Generic.List< SplashMenu >();    //!< Splash menu sequence to show

    [SerializeField] private float m_timerInterval     = 2.0f;              //!< Interval between splash screens

    private bool               m_splashComplete;                                    //!< Completed showing all splashes

    //--------------------
    private IEnumerator Start()
    {
        // Raises the priority of background loading so the asynchronous scene loads below finish
        // sooner while the splashes are showing.
        Application.backgroundLoadingPriority = ThreadPriority.High;

        m_currentPlatform = SplashPlatform.PC;
        // The health warning panel is shown only when the system language is Chinese, and hidden
        // otherwise.
        m_chineseHealthWarning.gameObject.SetActive( Application.systemLanguage == SystemLanguage.Chinese );

        Game.InstantiateSingletons( m_globalSingletonPrefabs );
        Game.InstantiateGlobalPlatformSingletons(m_globalPlatformSingletonPrefabs);

        if(m_loadingMenu != null)
        {
            // Scene activation is allowed only once the loading menu has finished its show
            // transition.
            m_loadingMenu.OnTransitionsComplete += OnLoadingTransitionComplete;
        }

        // The first splash is pushed straight away. The half-interval wait below gives it time to
        // appear before loading starts.
        NextSplash();

        yield return new WaitForSeconds( m_timerInterval / 2.0f );

        // Loop waiting for the asset bundle manager to have finished initialising
        while ( AssetBundleManager.Instance == null || !AssetBundleManager.Instance.IsInitialized() )
        {
            yield return null;
        }

        // Start loading our initial scene.  It will not activate until we are ready
        m_startSceneLoadOperation = AssetBundleManager.Instance.LoadLevelAsync( m_startScene.SceneReference, true, false ) as AssetBundleLoadLevelOperation;

        // Start preloading our ui atlas
        AssetBundleManager.Instance.LoadAsset<UIAtlas>("shared_uiatlas", "Assets/Sprite Atlases/UIAtlas.prefab");

        // Preload our ui scene
        m_uiSceneLoadOperation = AssetBundleManager.Instance.LoadLevelAsync(m_uiScene.SceneReference, true, false) as AssetBundleLoadLevelOperation;

        // The loading menu may have finished showing before these operations existed. In that case
        // its callback found both fields null, so activation has to be allowed here instead.
        if (m_transitionComplete)
        {
            m_uiSceneLoadOperation.AllowSceneActivation     = true;
            m_startSceneLoadOperation.AllowSceneActivation  = true;
        }

        // Wait until we are done loading
        while( m_startSceneLoadOperation != null && m_startSceneLoadOperation.MoveNext() )
        {
            yield return m_startSceneLoadOperation.Current;
        }

        while( m_uiSceneLoadOperation != null && m_uiSceneLoadOperation.MoveNext() )
        {
            yield return m_uiSceneLoadOperation.Current;
        }
    }

    //-------------------
    private void Update()
    {
        // Update timer if we have not jumped splashes
        if (!m_splashComplete && m_currentSplashMenu != null && m_splashSequence.Count > 0)
        {
            // The timer runs only after the current splash has finished its show transition, so
            // each interval is measured from the moment the splash is fully visible.
            m_menuTimer += RealTime.deltaTime;

            if (m_menuTimer >= m_timerInterval)
            {
                NextSplash();
            }
        }
    }
    
    //-------------------
    private void NextSplash()
    {
        // Splashes whose DisplayPlatforms flags lack every bit of the current platform are skipped
        // by recursing to the next index. Once the sequence is exhausted, the loading menu is
        // pushed and the splash phase ends.
        if (m_splashIndex < m_splashSequence.Count)
        {
            // Clearing this pauses the timer in Update until the new splash reports that it is
            // showing.
            m_currentSplashMenu             = null;
            SplashMenu splash = m_splashSequence[m_splashIndex];
            if( ( splash.DisplayPlatforms & m_currentPlatform ) == m_currentPlatform )
            {
                Menu m = splash.Menu;
                // A handler is added on each push and removed after that menu's first show
                // completes, so it fires once per splash.
                m.OnTransitionsComplete = (Menu.OnMenuTransitionHandler)System.Delegate.Combine( m.OnTransitionsComplete, new Menu.OnMenuTransitionHandler(OnSplashTransitionComplete) );
                m_loaderMenuManager.Push(splash.Menu);
                m_splashIndex++;
            }
            else
            {
                m_splashIndex++;
                NextSplash();
            }
        }
        else
        {
            if(m_loadingMenu != null)
            {
                m_loaderMenuManager.Push(m_loadingMenu);                
            }
            m_splashComplete = true;
        }

        m_menuTimer = 0.0f;
    }

    //-------------------
    private void OnSplashTransitionComplete(Menu a_menu, bool a_showing)
    {
        if (a_showing)
        {
            m_currentSplashMenu = a_menu;
            // Removing with a fresh delegate works because delegates compare equal by target and
            // method. This stops a later hide or reuse of the menu from re-triggering it.
            a_menu.OnTransitionsComplete = (Menu.OnMenuTransitionHandler)System.Delegate.Remove(a_menu.OnTransitionsComplete, new Menu.OnMenuTransitionHandler(OnSplashTransitionComplete));
        }
    }

    //-------------------
    private void OnLoadingTransitionComplete(Menu a_menu, bool a_showing)
    {
        if(a_showing)
        {
            m_transitionComplete = true;
            // The loader's UI camera is switched off once the loading screen is fully shown.
            m_uiCamera.enabled = false;
            if (m_startSceneLoadOperation != null)
            {
                m_startSceneLoadOperation.AllowSceneActivation  = true;
            }
            if (m_uiSceneLoadOperation != null)
            {
                m_uiSceneLoadOperation.AllowSceneActivation     = true;
            }
        }
    }
}
