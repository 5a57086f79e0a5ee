using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The AI fighting the player take turns: a polite AI attacks only while it holds the player's
/// melee slot, which passes to another AI a beat after each attack.
/// </summary>
public class AITurnTests
{
    [Fact]
    public void TwoSkeletonsDashAtThePlayerInTurnNeverBothAtOnce()
    {
        using (CombatScene scene = new CombatScene())
        {
            scene.BuildTable();
            scene.BuildFight(2);
            scene.EnterRoom();
            ActionDashAI[] dashes = Object.FindObjectsOfType<AI>().Select(a => a.GetComponentInChildren<ActionDashAI>()).ToArray();
            Assert.Equal(2, dashes.Length);

            List<int> turns = new List<int>();
            for (int frame = 0; frame < 480; frame++)
            {
                EngineLoop.RunFrame();
                Assert.False(dashes[0].IsRunning && dashes[1].IsRunning);
                for (int i = 0; i < dashes.Length; i++)
                {
                    if (dashes[i].IsRunning && (turns.Count == 0 || turns[turns.Count - 1] != i))
                    {
                        turns.Add(i);
                    }
                }
            }

            // Their dashes land on the player; the slot goes to the other skeleton after each.
            Assert.True(PlayerController.Instance.GetComponent<Destroyable>().CurrentHealth < 100.0f);
            Assert.True(turns.Count >= 3, "turns: " + turns.Count);
            for (int i = 1; i < turns.Count; i++)
            {
                Assert.NotEqual(turns[i - 1], turns[i]);
            }
            CombatScene.AssertNoErrors();
        }
    }
}
