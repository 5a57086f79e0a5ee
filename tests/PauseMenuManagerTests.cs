using UnityEngine;
using Xunit;

/// <summary>
/// The pause menu over the booted game at its start screen: the pause menu manager with its menu (on the
/// Pause stack, a pause screen and a settings page) and the music manager, as the UI scene holds them.
/// The pause button comes as UIInputManager raises it.
/// </summary>
public class PauseMenuManagerTests
{
    private PauseMenuManager m_manager;
    private PauseMenu m_pauseMenu;
    private GameObject m_pauseScreen;
    private PauseSubMenu m_settings;
    private UISelectable m_audio;
    private Menu m_dialogue;

    private void BootWithPauseMenu()
    {
        TestEngine.Fresh();
        UISelection.StaticReset();
        Boot.Build();
        Assert.True(Boot.RunToStartScreen(600));
        for (int i = 0; i < 100 && MenuManager.Instance.IsTransitioning; i++)
            EngineLoop.RunFrame();

        GameObject root = SceneLoader.Root("PauseMenuManager");
        m_manager = SceneLoader.Add<PauseMenuManager>(root);
        Menu menu = SceneLoader.Add<Menu>(root, "PauseMenu");
        SceneLoader.Set(menu, "m_priority", MenuManager.StackPriority.Pause);
        SceneLoader.Add<Transition>(menu.gameObject, "Fade");
        m_pauseMenu = SceneLoader.Add<PauseMenu>(menu.gameObject);
        m_pauseScreen = SceneLoader.Child(menu.gameObject, "PauseScreen");

        m_settings = SceneLoader.Add<PauseSubMenu>(menu.gameObject, "Settings");
        UISelectableGroup page = SceneLoader.Add<UISelectableGroup>(m_settings.gameObject, "Page");
        UISelectableGroup grid = SceneLoader.Add<UISelectableGroup>(page.gameObject, "Grid");
        m_audio = SceneLoader.Add<UISelectable>(grid.gameObject, "Audio");
        PauseMenuContents contents = SceneLoader.Add<PauseMenuContents>(m_settings.gameObject, "Contents");
        SceneLoader.Set(contents, "m_contentRoot", contents.transform);
        SceneLoader.Set(contents, "m_selectableGroup", SceneLoader.Add<UISelectableGroup>(contents.gameObject, "Content"));
        SceneLoader.Set(m_settings, "m_selectableGroup", page);
        SceneLoader.Set(m_settings, "m_gridSelectableGroup", grid);
        SceneLoader.Set(m_settings, "m_menuContents", contents);
        m_settings.gameObject.SetActive(false);
        SceneLoader.Set(m_pauseMenu, "m_pauseScreen", m_pauseScreen);
        SceneLoader.Set(m_pauseMenu, "m_settingsMenu", m_settings);
        SceneLoader.Set(m_manager, "m_pauseMenu", m_pauseMenu);
        m_dialogue = SceneLoader.Add<Menu>(SceneLoader.Root("Dialogue"));
        SceneLoader.Set(m_dialogue, "m_priority", MenuManager.StackPriority.Dialogue);

        MusicManager music = SceneLoader.Add<MusicManager>(SceneLoader.Root("MusicManager"));
        SoundGroup[] channels = { SceneLoader.Add<SoundGroup>(music.gameObject, "A"), SceneLoader.Add<SoundGroup>(music.gameObject, "B") };
        foreach (SoundGroup channel in channels)
            SceneLoader.Set(channel, "m_instances", new[] { SceneLoader.Add<AudioSource>(channel.gameObject) });
        SceneLoader.Set(music, "m_channels", channels);
        SceneLoader.Load();
        TestEngine.Set(MenuManager.Instance, "m_pauseMenuManager", m_manager);
        EngineLoop.RunFrame();
    }

    private static Menu PauseStackTop
    {
        get { return MenuManager.Instance.CurrentMenu(MenuManager.StackPriority.Pause); }
    }

    [Fact]
    public void PauseOpensThePauseMenuAndClosesItAgainUnlessAMenuAboveHasTheInput()
    {
        BootWithPauseMenu();

        UIInputManager.OnInputButton(InputButton.Pause);
        Assert.Equal(PauseMenuManager.StateType.Pause, m_manager.CurrentState);
        Assert.Same(m_pauseMenu.Menu, PauseStackTop);
        EngineLoop.RunFrames(20);
        Assert.True(m_pauseScreen.activeSelf);
        Assert.False(m_settings.gameObject.activeSelf);

        // A dialogue above the pause menu takes the button.
        MenuManager.Instance.Push(m_dialogue);
        EngineLoop.RunFrames(5);
        UIInputManager.OnInputButton(InputButton.Pause);
        EngineLoop.RunFrames(5);
        Assert.Equal(PauseMenuManager.StateType.Pause, m_manager.CurrentState);
        MenuManager.Instance.Pop(MenuManager.StackPriority.Dialogue);
        EngineLoop.RunFrames(5);

        UIInputManager.OnInputButton(InputButton.Pause);
        EngineLoop.RunFrames(20);
        Assert.Equal(PauseMenuManager.StateType.Closed, m_manager.CurrentState);
        Assert.Null(PauseStackTop);
        Assert.False(m_pauseMenu.gameObject.activeSelf);
    }

    [Fact]
    public void SettingsOpensThePauseMenuOnItsSettingsPageAndLeavingThePageClosesIt()
    {
        BootWithPauseMenu();
        UISelection selection = UISelectionManager.GetSelection(SelectionCategory.Main);

        m_manager.SetState(PauseMenuManager.StateType.Settings);
        Assert.Equal(PauseMenuManager.StateType.Pause, m_manager.CurrentState);
        Assert.Same(m_pauseMenu.Menu, PauseStackTop);
        EngineLoop.RunFrames(20);
        Assert.False(m_pauseScreen.activeSelf);
        Assert.True(m_settings.gameObject.activeSelf);
        Assert.Same(m_settings.GridSelectableGroup, selection.SelectedGroup);

        // The page's back (its buttons' cancel) closes the menu it was opened on.
        m_settings.Back(m_audio);
        EngineLoop.RunFrames(20);
        Assert.Equal(PauseMenuManager.StateType.Closed, m_manager.CurrentState);
        Assert.Null(PauseStackTop);
        Assert.False(m_settings.gameObject.activeSelf);
        Assert.False(m_pauseMenu.SkipToSettings);

        // Opened again with the pause button, it shows the pause screen.
        UIInputManager.OnInputButton(InputButton.Pause);
        EngineLoop.RunFrames(20);
        Assert.True(m_pauseScreen.activeSelf);
        Assert.False(m_settings.gameObject.activeSelf);
    }
}
