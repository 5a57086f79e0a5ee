using System.Collections.Generic;
using InControl;
using UnityEngine;
using Xunit;

/// <summary>
/// The end of a fight. Won: the last enemy falls, the player plays its level-out while
/// GameState_Level_Out waits, the artifact's uses in the fight are spent, the level is unloaded and
/// the card table comes back, and the game returns to the map with the combat task's success on
/// the encounter's blackboard. Lost: the end-of-run menu tells of a death in combat, and back on
/// the map the run ends.
/// </summary>
public class LevelOutTests
{
    [Fact]
    public void KillingTheLastEnemyWinsTheFightAndTheGameLeavesTheLevelBackToTheMap()
    {
        using (CombatScene scene = new CombatScene())
        {
            scene.BuildTable();
            scene.BuildFight();
            scene.EnterRoom();
            Destroyable skeleton = Object.FindObjectOfType<AI>().GetComponent<Destroyable>();
            ActionMelee attack = CombatScene.PlayerAction<ActionMelee>();
            ActionLevelOut levelOut = CombatScene.PlayerAction<ActionLevelOut>();
            Destroyable player = PlayerController.Instance.GetComponent<Destroyable>();

            // The amulet is used once in the fight: it heals, and the use is spent at its end.
            List<float> heals = new List<float>();
            player.OnHealed += (a_destroyable, a_heal) => heals.Add(a_heal.Amount);
            ActionDashAI dash = skeleton.GetComponentInChildren<ActionDashAI>();
            CombatScene.RunUntil(() => !dash.IsRunning && !CombatScene.PlayerAction<ActionHit>().IsRunning, 300, "the player is free to act");
            CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(Key.Q, p));
            CombatScene.RunUntil(() => heals.Count > 0, 60, "the amulet heals");
            Assert.Single(heals);

            while (!skeleton.IsDead)
            {
                CombatScene.Click(Mouse.LeftButton);
                CombatScene.RunUntil(() => !attack.IsRunning, 120, "the attack plays out");
            }
            CombatScene.RunUntil(() => CombatScene.InState<GameState_Level_Out>(), 60, "the fight ends");
            Assert.True(CombatEncounter.Instance.EncounterCompleteContext.Success);
            Assert.True(levelOut.IsRunning);
            // The narrator's voice blends back into the world's space as the level goes.
            float blend = Voice.Instance.Source.spatialBlend;
            EngineLoop.RunFrames(10);
            Assert.InRange(blend, 0.0f, 0.99f);
            Assert.True(Voice.Instance.Source.spatialBlend > blend);

            CombatScene.RunUntil(() => CombatScene.InState<GameState_Map>(), 3000, "the game is back on the map");
            Assert.False(levelOut.IsRunning);
            Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName(CombatScene.LevelSceneName).isLoaded);
            Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName(CardTableScene.SceneName).isLoaded);
            Assert.Equal(1, scene.Amulet.ArtifactQuantity);
            Assert.True(((NodeCanvas.Framework.Variable<bool>)scene.Blackboard.GetVariable("success", typeof(bool))).value);
            CombatScene.AssertNoErrors();
        }
    }

    [Fact]
    public void ThePlayerKilledByTheAIsBlowsLosesTheFightAndTheRunEndsWithADeathInCombat()
    {
        using (CombatScene scene = new CombatScene())
        {
            scene.BuildTable();
            scene.BuildSavedRun(30.0f);
            scene.EnterRoom();

            CombatScene.RunUntil(() => CombatScene.InState<GameState_Level_Out>(), 3000, "the skeletons kill the player");
            Assert.False(CombatEncounter.Instance.EncounterCompleteContext.Success);
            EndRunMenu menu = (EndRunMenu)MenuManager.Instance.EndRunMenuManager.Current.GetEndRunMenu();
            CombatScene.RunUntil(() => MenuManager.Instance.CurrentMenu(MenuManager.StackPriority.Primary) == menu.Menu, 60, "the end-of-run menu shows");
            Assert.Equal(CombatScene.DeathInCombatText, menu.GetComponentInChildren<UILabel>().text);

            CombatScene.RunUntil(() => CombatScene.InState<GameState_Post>(), 3000, "the run ends");
            Assert.Equal(PlayerDeathType.Combat, Player.Instance.DeathType);
            Assert.Same(menu.Menu, MenuManager.Instance.CurrentMenu(MenuManager.StackPriority.Primary));
            CombatScene.AssertNoErrors();
        }
    }
}
