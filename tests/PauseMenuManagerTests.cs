using System;
using System.Linq;
using Fentera.Settings;
using Fentera.Settings.Models;
using InControl;
using UnityEngine;
using Xunit;

/// <summary>
/// The pause menu of the booted game at its start screen, once its menu is ready: the pause menu
/// manager with its menu (on the Pause stack, a pause screen and a settings page) as the UI scene
/// holds them. The player presses the keys through the input stand-ins: Pause and the navigation
/// keys through InControl, Return and Escape through the engine's input, which the interface
/// camera sends to the hovered button.
/// </summary>
public class PauseMenuManagerTests
{
    private PauseMenuManager m_manager;
    private PauseMenu m_pauseMenu;
    private GameObject m_pauseScreen;
    private PauseSubMenu m_settings;

    private void BootWithPauseMenu()
    {
        TestEngine.Fresh();
        UISelection.StaticReset();
        // A fresh machine: the start screen's menu offers New Game and Settings.
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
        Boot.Build();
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
        CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(Key.P, p));
    }

    /// <summary>Down until the selection hovers the button of that name.</summary>
    private static void HoverDown(SelectionCategory a_category, string a_button)
    {
        UISelection selection = UISelectionManager.GetSelection(a_category);
        for (int i = 0; i < 10 && (selection.HoveredObject == null || selection.HoveredObject.name != a_button); i++)
            CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(Key.S, p));
        Assert.Equal(a_button, selection.HoveredObject.name);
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

        // The pause screen's Switch User dialogue, above the pause menu, takes the button.
        HoverDown(SelectionCategory.Pause, "SwitchUser");
        CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
        EngineLoop.RunFrames(20);
        Menu dialogue = MenuManager.Instance.CurrentMenu(MenuManager.StackPriority.Dialogue);
        Assert.NotNull(dialogue);
        PressPause();
        EngineLoop.RunFrames(5);
        Assert.Equal(PauseMenuManager.StateType.Pause, m_manager.CurrentState);
        Assert.Same(dialogue, MenuManager.Instance.CurrentMenu(MenuManager.StackPriority.Dialogue));
        // Its Cancel closes it; then Pause closes the pause menu.
        HoverDown(SelectionCategory.Pause, "Cancel");
        CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
        EngineLoop.RunFrames(20);
        Assert.Null(MenuManager.Instance.CurrentMenu(MenuManager.StackPriority.Dialogue));

        PressPause();
        EngineLoop.RunFrames(20);
        Assert.Equal(PauseMenuManager.StateType.Closed, m_manager.CurrentState);
        Assert.Null(PauseStackTop);
        Assert.False(m_pauseMenu.gameObject.activeSelf);
    }

    /// <summary>
    /// The start screen's Settings opens the pause menu on its settings page: Down hovers its
    /// first section, General, Return goes into its rows and Return on the first changes the
    /// language. The cancel key goes back to the sections, and there it closes the menu that the
    /// page was opened on; the change is kept for the next session.
    /// </summary>
    [Fact]
    public void SettingsOpensThePauseMenuOnItsSettingsPageWhoseChangeIsKeptAndLeavingThePageClosesIt()
    {
        BootWithPauseMenu();
        UISelection selection = UISelectionManager.GetSelection(SelectionCategory.Pause);

        HoverDown(SelectionCategory.Main, "Settings");
        CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
        Assert.Equal(PauseMenuManager.StateType.Pause, m_manager.CurrentState);
        Assert.Same(m_pauseMenu.Menu, PauseStackTop);
        EngineLoop.RunFrames(20);
        Assert.False(m_pauseScreen.activeSelf);
        Assert.True(m_settings.gameObject.activeSelf);
        Assert.Same(m_settings.GridSelectableGroup, selection.SelectedGroup);

        CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(Key.S, p));
        Assert.Same(m_settings.GridSelectableGroup, selection.HoveredObject.Group);
        CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
        EngineLoop.RunFrames(30);
        CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
        EngineLoop.RunFrames(30);
        Assert.Equal(TextLanguage.French, SettingsManager.Instance.GeneralSettings.Language);
        CardTableScene.Press(p => Input.SetKey(KeyCode.Escape, p));
        EngineLoop.RunFrames(30);
        CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(Key.S, p));
        Assert.Same(m_settings.GridSelectableGroup, selection.HoveredObject.Group);
        CardTableScene.Press(p => Input.SetKey(KeyCode.Escape, p));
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

        TestEngine.Fresh();
        Boot.Build();
        Assert.True(Boot.RunToStartScreen(600));
        Assert.Equal(TextLanguage.French, SettingsManager.Instance.GeneralSettings.Language);
    }

    /// <summary>
    /// A volume lowered on the settings page takes effect on its channel at once: the Audio
    /// section (Down three times), Return into its rows, and Left held on the first, MusicVolume.
    /// </summary>
    [Fact]
    public void AVolumeLoweredOnTheSettingsPageTakesEffectOnItsChannelAtOnce()
    {
        BootWithPauseMenu();
        HoverDown(SelectionCategory.Main, "Settings");
        CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
        EngineLoop.RunFrames(20);
        for (int i = 0; i < 3; i++)
        {
            CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(Key.S, p));
        }
        CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
        EngineLoop.RunFrames(30);

        InControl.InputManager.SetKeyPressed(Key.A, true);
        EngineLoop.RunFrames(60);
        InControl.InputManager.SetKeyPressed(Key.A, false);
        EngineLoop.RunFrame();
        float decibels;
        SoundManager.Instance.Mixer.GetFloat("MusicVolume", out decibels);
        Assert.True(decibels < 0f);
        SoundManager.Instance.Mixer.GetFloat("SFXVolume", out decibels);
        Assert.Equal(0f, decibels, 3);
    }
}
