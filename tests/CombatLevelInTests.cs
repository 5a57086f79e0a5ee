using UnityEngine;
using Xunit;

/// <summary>
/// An encounter's combat task loads its fight: through GameState_Level_In, the level's scene from
/// its bundle, the AI preloaded for the level pool and spawned from it, and the player equipped as
/// it spawns at the level's player spawn, to GameState_Level_Play with the fight begun.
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
            scene.PlayerSpawnPosition = new Vector3(2.0f, 0.0f, -1.0f);
            scene.PlayerSpawnRotation = Quaternion.Euler(0.0f, 30.0f, 0.0f);

            scene.EnterRoom();

            Assert.Equal(CombatScene.LevelSceneName, LevelManager.Instance.LastLoadedSceneName);
            Assert.Same(scene.Level, LevelManager.Instance.CurrentLevel);
            AI skeleton = Assert.Single(Object.FindObjectsOfType<AI>());
            Assert.Same(scene.Skeleton, skeleton.Ref);
            // The pool's one copy of the skeleton was handed to its spawner.
            Assert.Null(LevelPool.Instance.Get(scene.Skeleton.ResolveAIPrefab()));
            Assert.Same(scene.Sword, PlayerController.Instance.Inventory.Weapon.Card);
            Assert.Equal(scene.PlayerSpawnPosition, PlayerController.Instance.transform.position);
            Assert.True(Quaternion.Angle(scene.PlayerSpawnRotation, PlayerController.Instance.transform.rotation) < 0.01f);
            Assert.True(CombatEncounter.Instance.AllowInput);
            float began = CombatEncounter.Instance.TimeElapsed;
            EngineLoop.RunFrames(10);
            Assert.True(CombatEncounter.Instance.TimeElapsed > began);
            CombatScene.AssertNoErrors();
        }
    }
}
