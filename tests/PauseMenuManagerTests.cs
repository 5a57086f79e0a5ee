using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The pause menu of the booted game at its start screen, once its menu is ready: the pause menu
/// manager with its menu (on the Pause stack, a pause screen and a settings page) as the UI scene
/// holds them, and a dialogue above it. The player presses the Pause key.
/// </summary>
public class PauseMenuManagerTests
{
    private PauseMenuManager m_manager;
    private PauseMenu m_pauseMenu;
    private GameObject m_pauseScreen;
    private PauseSubMenu m_settings;
    private Menu m_dialogue;

    private void BootWithPauseMenu()
    {
        TestEngine.Fresh();
        UISelection.StaticReset();
        Boot.Build();
        m_dialogue = SceneLoader.Add<Menu>(SceneLoader.Root("Dialogue"));
        SceneLoader.Set(m_dialogue, "m_priority", MenuManager.StackPriority.Dialogue);
        SceneLoader.Load();
        Assert.True(Boot.RunToStartScreen(600));
        for (int i = 0; i < 600 && UISelectionManager.GetSelection(SelectionCategory.Main).HoveredObject == null; i++)
            EngineLoop.RunFrame();

        m_manager = MenuManager.Instance.PauseMenuManager;
        m_pauseMenu = m_manager.GetComponentInChildren<PauseMenu>(true);
        m_pauseScreen = m_pauseMenu.GetComponentsInChildren<Transform>(true).First(t => t.name == "PauseScreen").gameObject;
        m_settings = m_pauseMenu.GetComponentInChildren<PauseSubMenu>(true);
    }

    private static void PressPause()
    {
        InControl.InputManager.SetKeyPressed(InControl.Key.P, true);
        EngineLoop.RunFrames(2);
        InControl.InputManager.SetKeyPressed(InControl.Key.P, false);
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

        PressPause();
        Assert.Equal(PauseMenuManager.StateType.Pause, m_manager.CurrentState);
        Assert.Same(m_pauseMenu.Menu, PauseStackTop);
        EngineLoop.RunFrames(20);
        Assert.True(m_pauseScreen.activeSelf);
        Assert.False(m_settings.gameObject.activeSelf);

        // A dialogue above the pause menu takes the button.
        MenuManager.Instance.Push(m_dialogue);
        EngineLoop.RunFrames(5);
        PressPause();
        EngineLoop.RunFrames(5);
        Assert.Equal(PauseMenuManager.StateType.Pause, m_manager.CurrentState);
        MenuManager.Instance.Pop(MenuManager.StackPriority.Dialogue);
        EngineLoop.RunFrames(5);

        PressPause();
        EngineLoop.RunFrames(20);
        Assert.Equal(PauseMenuManager.StateType.Closed, m_manager.CurrentState);
        Assert.Null(PauseStackTop);
        Assert.False(m_pauseMenu.gameObject.activeSelf);
    }

    [Fact]
    public void SettingsOpensThePauseMenuOnItsSettingsPageAndLeavingThePageClosesIt()
    {
        BootWithPauseMenu();
        UISelection selection = UISelectionManager.GetSelection(SelectionCategory.Pause);

        m_manager.SetState(PauseMenuManager.StateType.Settings);
        Assert.Equal(PauseMenuManager.StateType.Pause, m_manager.CurrentState);
        Assert.Same(m_pauseMenu.Menu, PauseStackTop);
        EngineLoop.RunFrames(20);
        Assert.False(m_pauseScreen.activeSelf);
        Assert.True(m_settings.gameObject.activeSelf);
        Assert.Same(m_settings.GridSelectableGroup, selection.SelectedGroup);

        // The page's back (its buttons' cancel) closes the menu it was opened on.
        m_settings.Back(null);
        EngineLoop.RunFrames(20);
        Assert.Equal(PauseMenuManager.StateType.Closed, m_manager.CurrentState);
        Assert.Null(PauseStackTop);
        Assert.False(m_settings.gameObject.activeSelf);
        Assert.False(m_pauseMenu.SkipToSettings);

        // Opened again with the pause button, it shows the pause screen.
        PressPause();
        EngineLoop.RunFrames(20);
        Assert.True(m_pauseScreen.activeSelf);
        Assert.False(m_settings.gameObject.activeSelf);
    }
}
