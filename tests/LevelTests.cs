using UnityEngine;
using Xunit;

public class LevelTests
{
    private static Level MakeLevel(Transform[][] a_enemySpawners)
    {
        GameObject go = new GameObject("level");
        go.SetActive(false);
        go.AddComponent<LevelSettings>();
        Level level = go.AddComponent<Level>();
        Level.SpawnSetData[] sets = new Level.SpawnSetData[a_enemySpawners.Length];
        for (int i = 0; i < sets.Length; i++)
        {
            sets[i] = new Level.SpawnSetData { EnemySpawners = a_enemySpawners[i] };
        }
        TestEngine.Set(level, "m_playerSpawn", new GameObject("player spawn").transform);
        TestEngine.Set(level, "m_spawnSets", sets);
        go.SetActive(true);
        return level;
    }

    [Fact]
    public void PreloadedLevelWaitsAtNinetyPercentThenTakesTheLeastUsedSpawnSetOfItsScene()
    {
        TestEngine.Fresh();
        using (AssetBundleTests.BundleFolder folder = new AssetBundleTests.BundleFolder())
        {
            folder.Register("levels", "Assets/Levels/Crypt.unity", EngineLoop.CreatePrefab("Crypt"));
            AssetBundleTests.StartManager();
            LevelManager levelManager = new GameObject("levels").AddComponent<LevelManager>();

            Scene crypt = EngineLoop.CreatePrefab("Crypt scene").AddComponent<Scene>();
            ContentReference reference = new ContentReference();
            TestEngine.Set(reference, "m_reference", "levels:Assets/Levels/Crypt.unity");
            TestEngine.Set(crypt, "m_sceneReference", reference);

            Transform[] setA = { new GameObject("a0").transform, new GameObject("a1").transform };
            Transform[] setB = { new GameObject("b0").transform };
            Transform[][] chosen = new Transform[2][];

            for (int load = 0; load < 2; load++)
            {
                AssetBundleLoadLevelOperation operation = levelManager.PreLoadLevelAsync(crypt, true, false);
                Assert.Equal("Crypt", levelManager.LastLoadedSceneName);
                Assert.Equal("levels", levelManager.LastLoadedSceneAssetBundle);
                EngineLoop.RunFrames(3);
                Assert.Equal(90, levelManager.CurrentLevelLoadProgress);
                Assert.True(operation.MoveNext());

                levelManager.AllowSceneActivation = true;
                EngineLoop.RunFrames(2);
                Assert.False(operation.MoveNext());
                Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("Crypt").isLoaded);

                // The scene's level object wakes and reports in.
                Level level = MakeLevel(new[] { setA, setB });
                Assert.Same(level, levelManager.CurrentLevel);
                Transform first = level.GetSpawner(TeamType.Enemy, 0);
                chosen[load] = first == setA[0] ? setA : setB;
                Assert.Same(chosen[load][0], first);
                // Indices wrap round the set's spawners; the player team has none and uses the spawn.
                Assert.Same(chosen[load][2 % chosen[load].Length], level.GetSpawner(TeamType.Enemy, 2));
                Assert.Same(level.PlayerSpawn, level.GetSpawner(TeamType.Player, 0));
                Object.DestroyImmediate(level.gameObject);
            }

            Assert.NotSame(chosen[0], chosen[1]);
            Assert.Equal(2, levelManager.LoadCounter);
        }
    }
}
