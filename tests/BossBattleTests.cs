using InControl;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle with Kallas, from the start of its challenge pressed at the deck builder (the nav
/// bar's F3, clicked): into the cathedral through GameState_BossBattle_In, up the stairs into its
/// wave, Kallas knocked down and finished, the ending, and out through GameState_BossBattle_Out to
/// the end credits.
/// </summary>
public class BossBattleTests
{
    [Fact]
    public void TheKallasChallengeRunsItsBattleFromTheDeckBuilderToItsEndingAndOut()
    {
        using (CombatScene scene = new CombatScene())
        {
            scene.BuildTable();
            scene.BuildBossBattle();

            // The deck builder's start, the nav bar's F3: the pointer on it, and a click.
            NavBarButton start = ((NavBar<SelectionNavBar.ControlSet>)UI2D.Instance.PrimaryNavBar).ControlSet.F3Button;
            CombatScene.RunUntil(() => start.Action != null, 120, "the deck builder offers its start");
            CardTableScene.PointAndClick(start);
            CombatScene.RunUntil(() => CombatScene.InState<GameState_BossBattle_In>(), 60, "the battle begins");
            CombatScene.RunUntil(() => CombatScene.InState<GameState_Level_Play>(), 3000, "the battle is in level play");
            Assert.Equal(CombatScene.BossSceneName, LevelManager.Instance.LastLoadedSceneName);
            Assert.Same(scene.Challenge, Challenge.Instance);
            AI kallas = System.Array.Find(Object.FindObjectsOfType<AI>(), a => a.GetComponent<Kallas>() != null);
            Assert.NotNull(kallas);
            Assert.Same(BossBattleHelper.Instance.Weapon2H, PlayerController.Instance.Inventory.Weapon.Card);

            // Up the stairs: the cathedral's intro, and its wave.
            PlayerController.Instance.transform.position = scene.Stairs.transform.position;
            scene.Stairs.gameObject.SendMessage("OnTriggerEnter", PlayerController.Instance.GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
            CombatScene.RunUntil(() => !Game.Instance.ActiveGameState.BlockInput, 600, "the intro plays");

            // A blow knocks Kallas down; the finisher on him ends the battle with its ending.
            CombatScene.Click(Mouse.LeftButton);
            ActionProne prone = kallas.GetComponentInChildren<ActionProne>();
            CombatScene.RunUntil(() => prone.IsRunning && !prone.IsProne, 120, "Kallas lies on the ground");
            CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(Key.F, p));
            Assert.True(CombatScene.PlayerAction<ActionMelee>("Finisher").IsRunning);
            Assert.Equal(BossBattleManager.State.FinishBoss, BossBattleManager.Instance.CurrentState);
            Animator kallasAnimator = kallas.GetComponent<Controller>().Model.Animator;
            Assert.True(kallasAnimator.GetBool("LastHitWasFinisher"));
            CombatScene.RunUntil(() => kallas.GetComponent<Destroyable>().IsDead, 120, "the finisher's blow");
            CombatScene.RunUntil(() => CombatScene.InState<GameState_BossBattle_Out>(), 3000, "the battle is over");
            Assert.Equal(Challenge.StatusType.SuccessToken, scene.Challenge.Status);

            // Out of the cathedral, and on to the end credits of the won game.
            CombatScene.RunUntil(() => CombatScene.InState<GameState_EndCredits>(), 3000, "the credits roll");
            Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName(CombatScene.BossSceneName).isLoaded);
            CombatScene.AssertNoErrors();
        }
    }
}
