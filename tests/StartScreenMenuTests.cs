using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using InControl;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The start screen's menu from the boot, the way from its New Game into the card table, and the
/// restart that brings it back, with the keys
/// pressed through the input stand-ins as a player presses them: the navigation keys through
/// InControl, Return through the engine's input, which the interface camera sends to the hovered
/// button.
/// </summary>
public class StartScreenMenuTests
{
    /// <summary>Runs frames until a_condition, for a_maxFrames at most.</summary>
    internal static void RunUntil(Func<bool> a_condition, int a_maxFrames)
    {
        for (int i = 0; i < a_maxFrames && !a_condition(); i++)
            EngineLoop.RunFrame();
        Assert.True(a_condition());
    }

    /// <summary>
    /// New Game on a fresh machine: the new player, given the initial deck and saved by the
    /// profile update, is taken through GameState_Profile (the card table's scene loaded from its
    /// bundle, the start screen's unloaded, the card frames preloaded) and GameState_Start (the
    /// player's cards made) to the table's first state, the introduction of a first run, which
    /// begins the first challenge.
    /// </summary>
    [Fact]
    public void OnAFreshMachineNewGameSavesTheNewPlayerAndTakesItToTheCardTablesIntroduction()
    {
        string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
        CardTableScene.Fresh(null);
        CardTableScene.ChallengeSet(CardTableScene.ChallengeCardPrefab("first"));
        CardTableScene.Boot();

        UISelection selection = UISelectionManager.GetSelection(SelectionCategory.Main);
        UISelectableGroup buttons = selection.HoveredObject.Group;
        Assert.Equal(new[] { "NewGame", "Settings" }, buttons.GetComponentsInChildren<UISelectable>().Select(s => s.name));
        Assert.Equal("NewGame", selection.HoveredObject.name);
        Assert.Same(buttons, selection.LockedGroup);

        CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(Key.S, p));
        Assert.Equal("Settings", selection.HoveredObject.name);
        CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(Key.W, p));
        Assert.Equal("NewGame", selection.HoveredObject.name);

        CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
        RunUntil(() => Boot.StatesEntered.Count == 3, 600);
        Assert.Equal(new List<string> { "GameState_Init", "GameState_StartScreen", "GameState_Profile" }, Boot.StatesEntered);

        // The first slot; the profile update gives the new player its initial deck and saves it,
        // then tells of the update in a dialogue.
        RunUntil(() => selection.HoveredObject != null && selection.HoveredObject.name == "Slot1", 600);
        CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
        RunUntil(() => selection.HoveredObject != null && selection.HoveredObject.name == "Ok", 600);
        CardTableScene.RunUntil(() => !Fentera.Platform.PlatformLocator.GetCurrentPlatform().PerformingAsyncIO);
        Assert.Contains(BundlePlaceholders.InitialCard, File.ReadAllText(Path.Combine(dataPath, "profile.profile")));

        CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
        CardTableScene.RunUntil(() => Boot.StatesEntered.Count == 5);
        Assert.Equal(new List<string> { "GameState_Init", "GameState_StartScreen", "GameState_Profile", "GameState_Start", "GameState_Intro" }, Boot.StatesEntered);
        Assert.True(SceneManager.GetSceneByName(CardTableScene.SceneName).isLoaded);
        Assert.False(SceneManager.GetSceneByName(Boot.StartSceneName).IsValid());
        Assert.Equal(new[] { BundlePlaceholders.InitialCard }, Player.Instance.DeckCardSet.Cards.Select(c => c.CardData.Id));
        Assert.Equal("first", Challenge.Instance.Id);
        Assert.Equal(1, ProfileManager.Instance.Profile.ChallengeData.Single(c => c.Id == "first").TimesAttempted);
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
        CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(Key.P, p));
        RunUntil(() => !MenuManager.Instance.IsTransitioning, 600);
        for (int i = 0; i < 5; i++)
            CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(Key.S, p));
        Assert.Equal("Exit", UISelectionManager.GetSelection(SelectionCategory.Pause).HoveredObject.name);
        CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));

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
