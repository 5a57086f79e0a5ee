using UnityEngine;

/// <summary>
/// The objects of the "UI" scene that the boot and the start screen reach: the menu manager with
/// the menus that GameState_Init and GameState_StartScreen push, its load spinner, the start
/// screen's menus (StartScreenMenus) and the pause menu (PauseMenus); the 3D interface (UI3D: its
/// camera and black fade); the UI manager (its effect set, the model it plays effects on and the
/// interface's string library, empty: the text content is missing); the language manager and the
/// texts (UIStrings, GlobalStrings and the global string library).
/// </summary>
public class UIScene
{
    public Menu StartScreenInitMenu { get; private set; }
    public Menu StartScreenLoadingMenu { get; private set; }
    public Menu StartScreenIdleMenu { get; private set; }
    public Menu StartScreenReadyMenu { get; private set; }
    public Menu StartScreenOutMenu { get; private set; }

    public static UIScene Build()
    {
        UIScene scene = new UIScene();

        GameObject menuManagerObject = SceneLoader.Root("MenuManager");
        MenuManager menuManager = SceneLoader.Add<MenuManager>(menuManagerObject);
        SceneLoader.Set(menuManager, "m_loadSpinner", SceneLoader.Add<Transition>(menuManagerObject, "LoadSpinner"));
        scene.StartScreenInitMenu = SceneLoader.Add<Menu>(menuManagerObject, "StartScreenInitMenu");
        scene.StartScreenLoadingMenu = SceneLoader.Add<Menu>(menuManagerObject, "StartScreenLoadingMenu");
        scene.StartScreenIdleMenu = SceneLoader.Add<Menu>(menuManagerObject, "StartScreenIdleMenu");
        scene.StartScreenReadyMenu = SceneLoader.Add<Menu>(menuManagerObject, "StartScreenReadyMenu");
        scene.StartScreenOutMenu = SceneLoader.Add<Menu>(menuManagerObject, "StartScreenOutMenu");
        StartScreenMenus.Build(menuManager, scene.StartScreenReadyMenu);
        SceneLoader.Set(menuManager, "m_pauseMenuManager", PauseMenus.Build(menuManagerObject));

        GameObject ui3DObject = SceneLoader.Root("UI3D");
        UI3D ui3D = SceneLoader.Add<UI3D>(ui3DObject);
        GameObject cameraObject = SceneLoader.Child(ui3DObject, "Camera");
        SceneLoader.Add<Camera>(cameraObject);
        SceneLoader.Set(ui3D, "m_uiCamera", SceneLoader.Add<UICamera>(cameraObject));
        GameObject blackFadeObject = SceneLoader.Child(ui3DObject, "BlackFade");
        TransitionCounter blackFade = SceneLoader.Add<TransitionCounter>(blackFadeObject);
        SceneLoader.Set(blackFade, "m_transition", SceneLoader.Add<Transition>(blackFadeObject));
        SceneLoader.Set(ui3D, "m_blackFade", blackFade);

        GameObject uiManagerObject = SceneLoader.Root("UIManager");
        UIManager uiManager = SceneLoader.Add<UIManager>(uiManagerObject);
        SceneLoader.Set(uiManager, "m_uiEffects", SceneLoader.Add<EffectSet>(uiManagerObject, "Effects"));
        SceneLoader.Set(uiManager, "m_dummyModelPrefab", SceneLoader.Add<Model>(SceneLoader.Prefab("DummyModel")));
        SceneLoader.Set(uiManager, "m_stringLibrary", SceneLoader.Add<LocalStringLibrary>(uiManagerObject, "Strings"));
        SceneLoader.Add<UIStrings>(SceneLoader.Root("UIStrings"));

        SceneLoader.Add<LanguageManager>(SceneLoader.Root("LanguageManager"));

        // The texts: the shared links (blank: the text content is missing) and the global library.
        SceneLoader.Add<GlobalStrings>(SceneLoader.Root("GlobalStrings"));
        SceneLoader.Add<GlobalStringLibrary>(SceneLoader.Root("GlobalStringLibrary"));

        return scene;
    }
}
