using InControl;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's input in a fight: buttons pressed through the input stand-in start the player's
/// actions (ConditionInput), whose animations' events do the rest.
/// </summary>
public class CombatInputTests
{
    [Fact]
    public void ThePlayersCounterParriesTheEnemysDashBehindABlockAndItsAttackLandsItsHit()
    {
        using (CombatScene scene = new CombatScene())
        {
            scene.BuildTable();
            scene.BuildFight();
            scene.EnterRoom();
            AI skeleton = Object.FindObjectOfType<AI>();
            ActionDashAI dash = skeleton.GetComponentInChildren<ActionDashAI>();
            Destroyable player = PlayerController.Instance.GetComponent<Destroyable>();
            ActionCounter counter = CombatScene.PlayerAction<ActionCounter>();
            ActionMelee attack = CombatScene.PlayerAction<ActionMelee>();

            // Counter, while the skeleton's dash has its parry window open.
            CombatScene.RunUntil(() => dash.ParryTime != null, 600, "the skeleton's dash opens its parry window");
            float health = player.CurrentHealth;
            CombatScene.Click(Mouse.RightButton);
            Assert.True(counter.IsRunning);
            Assert.Equal(CounterMode.Counter, counter.Mode);
            Assert.True(PlayerController.Instance.Blocking);
            CombatScene.RunUntil(() => !dash.IsRunning && !counter.IsRunning, 300, "the dash and the counter play out");
            Assert.Equal(health, player.CurrentHealth);
            Assert.False(PlayerController.Instance.Blocking);

            // Attack: the swing turns to the skeleton and its "hit" lands.
            CombatScene.Click(Mouse.LeftButton);
            Assert.True(attack.IsRunning);
            Assert.Same(skeleton.GetComponent<Targetable>(), attack.Target);
            Destroyable enemy = skeleton.GetComponent<Destroyable>();
            Assert.Equal(100.0f, enemy.CurrentHealth);
            CombatScene.RunUntil(() => attack.HasHit, 60, "the attack's hit");
            Assert.Equal(70.0f, enemy.CurrentHealth);
            CombatScene.AssertNoErrors();
        }
    }
}
