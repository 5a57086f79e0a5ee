using UnityEngine;
using Xunit;

/// <summary>
/// The start screen's menu as its scene holds it: the ready menu under the menu manager, the buttons in a
/// vertical grid under the screen's selectable group; the profile manager and add-on manager of the game.
/// </summary>
public class StartScreenUITests
{
    [Fact]
    public void WhenReadyANewGameShowsOnlyNewGameAndSettingsOnceTheReadyMenuHasShown()
    {
        TestEngine.Fresh();
        UISelection.StaticReset();
        MenuManager manager = SceneLoader.Add<MenuManager>(SceneLoader.Root("MenuManager"));
        Menu readyMenu = SceneLoader.Add<Menu>(manager.gameObject, "ReadyMenu");
        SceneLoader.Add<Transition>(readyMenu.gameObject, "Fade");
        SceneLoader.Add<ProfileManager>(SceneLoader.Root("ProfileManager"));
        SceneLoader.Add<AddonManager>(SceneLoader.Root("AddonManager"));

        StartScreenUI screen = SceneLoader.Add<StartScreenUI>(SceneLoader.Root("StartScreenUI"));
        UISelectableGroup group = SceneLoader.Add<UISelectableGroup>(screen.gameObject, "Buttons");
        UIGrid grid = SceneLoader.Add<UIGrid>(group.gameObject, "Grid");
        grid.arrangement = UIGrid.Arrangement.Vertical;
        grid.hideInactive = true;
        SceneLoader.Set(screen, "m_readyMenu", readyMenu);
        SceneLoader.Set(screen, "m_selectableGroup", group);
        SceneLoader.Set(screen, "m_buttonGrid", grid);
        SceneLoader.Set(screen, "m_useGoblinUI", true);
        SceneLoader.Set(screen, "m_moddingContinueContainer", SceneLoader.Child(screen.gameObject, "ModdingContinue"));
        UISelectable[] buttons = new UISelectable[7];
        string[] fields = { "m_continueButton", "m_newGameButton", "m_loadGameButton", "m_endlessModeButton", "m_storeButton", "m_modsButton", "m_settingsButton" };
        for (int i = 0; i < fields.Length; ++i)
        {
            buttons[i] = SceneLoader.Add<UISelectable>(grid.gameObject, fields[i]);
            SceneLoader.Set(screen, fields[i], buttons[i]);
        }
        UISelectable continueButton = buttons[0], newGame = buttons[1], settings = buttons[6];
        UISelectableGroup other = SceneLoader.Add<UISelectableGroup>(SceneLoader.Root("Other"));
        SceneLoader.Add<UISelectable>(other.gameObject, "Elsewhere");
        SceneLoader.Load();
        EngineLoop.RunFrame();

        UISelection selection = UISelectionManager.GetSelection(SelectionCategory.Main);
        UISelection.TrySetGroup(other);
        screen.OnReady();
        Assert.Same(readyMenu, manager.CurrentMenu(MenuManager.StackPriority.Primary));
        Assert.True(selection.IsBlocked);
        Assert.False(UISelection.TryHover(continueButton));

        EngineLoop.RunFrames(20);
        Assert.False(selection.IsBlocked);
        Assert.Same(newGame, selection.HoveredObject);
        Assert.Same(group, selection.LockedGroup);
        Assert.False(UISelection.TrySetGroup(other));
        for (int i = 0; i < buttons.Length; ++i)
            Assert.Equal(buttons[i] == newGame || buttons[i] == settings, buttons[i].gameObject.activeSelf);

        UIInputManager.OnNavigate(InputButton.Down);
        Assert.Same(settings, selection.HoveredObject);
        UIInputManager.OnNavigate(InputButton.Up);
        Assert.Same(newGame, selection.HoveredObject);
    }
}
