using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using InControl;
using UnityEngine;
using Xunit;

/// <summary>
/// The start screen's menu from the boot, and the restart that brings it back, with the keys
/// pressed through the input stand-ins as a player presses them: the navigation keys through
/// InControl, Return through the engine's input, which the interface camera sends to the hovered
/// button.
/// </summary>
public class StartScreenMenuTests
{
    private static void RunUntil(Func<bool> a_condition, int a_maxFrames)
    {
        for (int i = 0; i < a_maxFrames && !a_condition(); i++)
            EngineLoop.RunFrame();
        Assert.True(a_condition());
    }

    private static void Press(Action<bool> a_key)
    {
        a_key(true);
        EngineLoop.RunFrame();
        a_key(false);
        EngineLoop.RunFrames(2);
    }

    [Fact]
    public void OnAFreshMachineTheMenuOffersNewGameAndSettingsAndNewGameSavesTheNewPlayer()
    {
        TestEngine.Fresh();
        UISelection.StaticReset();
        string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
        Boot.Build();
        Assert.True(Boot.RunToStartScreen(3600));

        UISelection selection = UISelectionManager.GetSelection(SelectionCategory.Main);
        RunUntil(() => selection.HoveredObject != null, 600);
        UISelectableGroup buttons = selection.HoveredObject.Group;
        Assert.Equal(new[] { "NewGame", "Settings" }, buttons.GetComponentsInChildren<UISelectable>().Select(s => s.name));
        Assert.Equal("NewGame", selection.HoveredObject.name);
        Assert.Same(buttons, selection.LockedGroup);

        Press(p => InControl.InputManager.SetKeyPressed(Key.S, p));
        Assert.Equal("Settings", selection.HoveredObject.name);
        Press(p => InControl.InputManager.SetKeyPressed(Key.W, p));
        Assert.Equal("NewGame", selection.HoveredObject.name);

        Press(p => Input.SetKey(KeyCode.Return, p));
        RunUntil(() => Boot.StatesEntered.Count == 3, 600);
        Assert.Equal(new List<string> { "GameState_Init", "GameState_StartScreen", "GameState_Profile" }, Boot.StatesEntered);

        // The first slot; the profile update gives the new player its initial deck and saves it,
        // then tells of the update in a dialogue.
        RunUntil(() => selection.HoveredObject != null && selection.HoveredObject.name == "Slot1", 600);
        Press(p => Input.SetKey(KeyCode.Return, p));
        RunUntil(() => selection.HoveredObject != null && selection.HoveredObject.name == "Ok", 600);
        RunUntil(() => !Fentera.Platform.PlatformLocator.GetCurrentPlatform().PerformingAsyncIO, 600);
        Assert.Contains(BundlePlaceholders.InitialCard, File.ReadAllText(Path.Combine(dataPath, "profile.profile")));
    }

    [Fact]
    public void ThePauseScreensExitRestartsTheGameOnANewPlayerBackAtTheStartScreen()
    {
        CardTableScene.Fresh(CardTableScene.Collection(new Fentera.Data.ProfileData()));
        Boot.Build();
        Assert.True(Boot.RunToStartScreen(3600));
        UISelection selection = UISelectionManager.GetSelection(SelectionCategory.Main);
        RunUntil(() => selection.HoveredObject != null, 600);
        Player player = Player.Instance;

        // Down from the top to Exit: Forfeit, disabled without a run, is passed over.
        Press(p => InControl.InputManager.SetKeyPressed(Key.P, p));
        RunUntil(() => !MenuManager.Instance.IsTransitioning, 600);
        for (int i = 0; i < 5; i++)
            Press(p => InControl.InputManager.SetKeyPressed(Key.S, p));
        Assert.Equal("Exit", UISelectionManager.GetSelection(SelectionCategory.Pause).HoveredObject.name);
        Press(p => Input.SetKey(KeyCode.Return, p));

        RunUntil(() => Boot.StatesEntered.Count == 4 && Boot.IsAtStartScreen, 3600);
        Assert.Equal(new List<string> { "GameState_Init", "GameState_StartScreen", "GameState_Init", "GameState_StartScreen" }, Boot.StatesEntered);
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, ProfileUtils.PlayerProfileName + ".profile")));
        Assert.NotNull(Player.Instance);
        Assert.NotSame(player, Player.Instance);
        // The restart empties the selections (Game.ClearScene).
        selection = UISelectionManager.GetSelection(SelectionCategory.Main);
        RunUntil(() => selection.HoveredObject != null, 600);
        Assert.Equal(new[] { "NewGame", "Settings" }, selection.HoveredObject.Group.GetComponentsInChildren<UISelectable>().Select(s => s.name));
    }
}
