using UnityEngine;
using Xunit;

/// <summary>
/// An encounter's combat task loads its fight: through GameState_Level_In, the level's scene from
/// its bundle, the AI preloaded for the level pool and spawned from it, and the player equipped as
/// it spawns, to GameState_Level_Play with the fight begun.
/// </summary>
public class CombatLevelInTests
{
    [Fact]
    public void AnEncountersCombatLoadsItsLevelAndItsPooledAIAndEquipsThePlayerIntoLevelPlay()
    {
        using (CombatScene scene = new CombatScene())
        {
            scene.BuildTable();
            scene.BuildFight();

            scene.BeginEncounter();

            Assert.Equal(CombatScene.LevelSceneName, LevelManager.Instance.LastLoadedSceneName);
            Assert.Same(scene.Level, LevelManager.Instance.CurrentLevel);
            AI skeleton = Assert.Single(Object.FindObjectsOfType<AI>());
            Assert.Same(scene.Skeleton, skeleton.Ref);
            // The pool's one copy of the skeleton was handed to its spawner.
            Assert.Null(LevelPool.Instance.Get(scene.Skeleton.ResolveAIPrefab()));
            Assert.Same(scene.Sword, PlayerController.Instance.Inventory.Weapon.Card);
            Assert.True(CombatEncounter.Instance.AllowInput);
            float began = CombatEncounter.Instance.TimeElapsed;
            EngineLoop.RunFrames(10);
            Assert.True(CombatEncounter.Instance.TimeElapsed > began);
            CombatScene.AssertNoErrors();
        }
    }
}
