using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using InControl;
using UnityEngine;
using Xunit;

/// <summary>
/// The start screen's menu from the boot, with the keys pressed through the input stand-ins as a
/// player presses them: the navigation keys through InControl, Return through the engine's input,
/// which the interface camera sends to the hovered button.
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
    public void OnAFreshMachineTheMenuOffersNewGameAndSettingsAndNewGameGoesOnToTheProfile()
    {
        TestEngine.Fresh();
        UISelection.StaticReset();
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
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
    }
}
