using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// An encounter's combat task loads its fight: through GameState_Level_In, the level's scene from
/// its bundle, the AI preloaded for the level pool and spawned from it, and the player equipped as
/// it spawns at the level's player spawn, to GameState_Level_Play with the fight begun.
/// </summary>
public class CombatLevelInTests
{
    /// <summary>Notes, frame by frame in GameState_Level_In, the spatial blend of the narrator's voice.</summary>
    private class BlendLog : MonoBehaviour
    {
        public readonly List<float> Blends = new List<float>();

        private void Update()
        {
            if (CombatScene.InState<GameState_Level_In>())
            {
                Blends.Add(Voice.Instance.Source.spatialBlend);
            }
        }
    }

    [Fact]
    public void AnEncountersCombatLoadsItsLevelAndItsPooledAIAndEquipsThePlayerIntoLevelPlay()
    {
        using (CombatScene scene = new CombatScene())
        {
            scene.BuildTable();
            scene.BuildFight();
            scene.PlayerSpawnPosition = new Vector3(2.0f, 0.0f, -1.0f);
            scene.PlayerSpawnRotation = Quaternion.Euler(0.0f, 30.0f, 0.0f);

            BlendLog log = new GameObject("blend log").AddComponent<BlendLog>();
            Object.DontDestroyOnLoad(log.gameObject);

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
            // The narrator's voice blends out of the world's space as the level came in.
            Assert.InRange(log.Blends[0], 0.99f, 1.0f);
            Assert.Equal(log.Blends.OrderByDescending(b => b), log.Blends);
            CombatScene.AssertNoErrors();
        }
    }
}
