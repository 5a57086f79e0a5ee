using InControl;
using UnityEngine;
using Xunit;

/// <summary>
/// The pause menu over a fight: the Pause key opens it and the game goes to
/// GameState_Level_Pause, and the fight's clock stands while it is open; the key again closes it
/// and the fight goes back to level play, its clock running at the game's time scale again.
/// </summary>
public class LevelPauseTests
{
    [Fact]
    public void PauseOpensThePauseMenuOverTheFightAndPauseAgainGoesBackToLevelPlay()
    {
        using (CombatScene scene = new CombatScene())
        {
            scene.BuildTable();
            scene.BuildFight();
            scene.EnterRoom();
            PauseMenuManager pause = MenuManager.Instance.PauseMenuManager;

            CombatScene.RunUntil(() => !MenuManager.Instance.IsTransitioning, 120, "the play menu is in");
            CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(Key.P, p));
            CombatScene.RunUntil(() => !MenuManager.Instance.IsTransitioning, 120, "the pause menu opens");
            Assert.True(CombatScene.InState<GameState_Level_Pause>());
            Assert.Equal(PauseMenuManager.StateType.Pause, pause.CurrentState);
            Assert.Same(MenuManager.Instance.PauseMenuManager.GetComponentInChildren<PauseMenu>().Menu, MenuManager.Instance.CurrentMenu(MenuManager.StackPriority.Pause));
            Assert.True(MenuManager.Instance.Paused);
            Assert.Equal(0f, Time.timeScale);
            float paused = CombatEncounter.Instance.TimeElapsed;
            EngineLoop.RunFrames(30);
            Assert.Equal(paused, CombatEncounter.Instance.TimeElapsed);

            CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(Key.P, p));
            CombatScene.RunUntil(() => pause.CurrentState == PauseMenuManager.StateType.Closed && !MenuManager.Instance.IsTransitioning, 120, "the pause menu closes");
            Assert.True(CombatScene.InState<GameState_Level_Play>());
            Assert.Null(MenuManager.Instance.CurrentMenu(MenuManager.StackPriority.Pause));
            Assert.False(MenuManager.Instance.Paused);
            Assert.Equal(Game.Instance.TimeScale, Time.timeScale);
            EngineLoop.RunFrames(30);
            Assert.True(CombatEncounter.Instance.TimeElapsed > paused);
            CombatScene.AssertNoErrors();
        }
    }
}
