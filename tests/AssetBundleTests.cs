using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class AssetBundleTests
{
    /// <summary>
    /// A bundle folder of its own for a test (bundle paths stay loaded across tests, as in the
    /// engine): the streaming assets folder, with the platform's manifest bundle in it.
    /// </summary>
    internal sealed class BundleFolder : IDisposable
    {
        private const string k_variable = "GAME_STREAMING_ASSETS_PATH";
        /// <summary>
        /// This is read at construction so that Dispose can put back whatever the variable held
        /// before the test.
        /// </summary>
        private readonly string m_previous = Environment.GetEnvironmentVariable(k_variable);
        /// <summary>
        /// A fresh folder for each test, since bundle paths registered by earlier tests stay
        /// loaded.
        /// </summary>
        private readonly string m_root = Path.Combine(Path.GetTempPath(), "bundles-" + Guid.NewGuid().ToString("N"));

        public BundleFolder()
        {
            // The manager finds its folder through this variable, so the variable is set before
            // any manager is started.
            Environment.SetEnvironmentVariable(k_variable, m_root);
            Directory.CreateDirectory(Folder);
            // The manifest bundle is named after the platform folder, as in built bundle folders.
            Register(Platform, "AssetBundleManifest", new AssetBundleManifest());
        }

        public string Folder
        {
            get { return Path.Combine(m_root, Platform); }
        }

        private static string Platform
        {
            get
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.WindowsPlayer: return "Windows";
                    case RuntimePlatform.OSXPlayer: return "OSX";
                    // Any other platform, the editor included, uses the "Linux" folder.
                    default: return "Linux";
                }
            }
        }

        /// <summary>Puts the asset in the bundle; a_asFile makes the bundle a file, as the build writes it.</summary>
        public void Register(string a_bundle, string a_asset, UnityEngine.Object a_object, bool a_asFile = false)
        {
            string path = Path.Combine(Folder, a_bundle);
            if (a_asFile)
            {
                // An empty file is enough, because the asset itself is registered by path and the
                // file is never read.
                File.WriteAllBytes(path, new byte[0]);
            }
            AssetBundle.RegisterAsset(path, a_asset, a_object);
        }

        public void Dispose()
        {
            // Only the variable is restored; the temporary folder and its registered assets are
            // left in place.
            Environment.SetEnvironmentVariable(k_variable, m_previous);
        }
    }

    internal static AssetBundleManager StartManager()
    {
        AssetBundleManager manager = new GameObject("asset bundles").AddComponent<AssetBundleManager>();
        // The manager takes two frames to become initialized, not the frame it is added in.
        Assert.False(manager.IsInitialized());
        EngineLoop.RunFrames(2);
        Assert.True(manager.IsInitialized());
        return manager;
    }

    [Fact]
    public void LoadsAssetsByReferenceFromTheBundleFolderAndReportsMissingBundles()
    {
        TestEngine.Fresh();
        using (BundleFolder folder = new BundleFolder())
        {
            GameObject wolves = EngineLoop.CreatePrefab("Wolves");
            Level wolvesLevel = wolves.AddComponent<Level>();
            folder.Register("encounters", "Assets/Encounters/Wolves.prefab", wolves);
            AssetBundleManager manager = StartManager();

            AssetBundleLoadAssetOperation operation = manager.LoadAssetAsync<GameObject>("encounters:Assets/Encounters/Wolves.prefab");
            // The load is asynchronous, so there is nothing to get until a frame has run.
            Assert.Null(operation.GetAsset<GameObject>());
            EngineLoop.RunFrame();
            Assert.False(operation.MoveNext());
            Assert.Same(wolves, operation.GetAsset<GameObject>());
            // Asked for as a component type, the operation gives that component of the loaded
            // object.
            Assert.Same(wolvesLevel, operation.GetAsset<Level>());
            // The short name without folder or extension finds the same asset.
            Assert.Same(wolves, manager.LoadAsset<GameObject>("encounters", "Wolves"));

            List<string> errors = new List<string>();
            Application.LogCallback onLog = (a_message, a_stack, a_type) => { if (a_type == LogType.Error) errors.Add(a_message); };
            Application.logMessageReceived += onLog;
            try
            {
                AssetBundleLoadAssetOperation missing = manager.LoadAssetAsync<GameObject>("nosuchbundle:Assets/Thing.prefab");
                EngineLoop.RunFrame();
                Assert.False(missing.MoveNext());
                Assert.Null(missing.GetAsset<GameObject>());
                // A missing bundle ends the operation with no asset and logs an error that names
                // the bundle.
                Assert.Contains(errors, e => e.Contains("nosuchbundle"));
                Assert.Null(manager.LoadAsset<GameObject>("nosuchbundle:Assets/Thing.prefab"));
            }
            finally
            {
                // Unhooked in finally, so later tests don't collect into this list.
                Application.logMessageReceived -= onLog;
            }

            // A reference without a bundle names nothing.
            Assert.Null(manager.LoadAssetAsync<GameObject>("Assets/Thing.prefab"));
        }
    }

    [Fact]
    public void ABundleIsUnloadedWithItsLastReferenceAndDeferredUnloadsAreWaitedFor()
    {
        TestEngine.Fresh();
        using (BundleFolder folder = new BundleFolder())
        {
            GameObject crypt = EngineLoop.CreatePrefab("Crypt");
            folder.Register("levels", "Crypt", crypt);
            AssetBundleManager manager = StartManager();
            string error;

            Assert.Same(crypt, manager.LoadAsset<GameObject>("levels:Crypt"));
            Assert.Same(crypt, manager.LoadAsset<GameObject>("levels:Crypt"));

            // Two loads took two references, so one deferred unload leaves the bundle loaded.
            manager.UnloadAssetBundle("levels", false, true);
            EngineLoop.RunFrame();
            Assert.NotNull(manager.GetLoadedAssetBundle("levels", out error));

            manager.UnloadAssetBundle("levels", false, true);
            System.Collections.IEnumerator wait = manager.WaitForNoBundlesToUnload();
            // The wait keeps yielding while a deferred unload is pending, and the unload happens
            // on the next frame.
            Assert.True(wait.MoveNext());
            Assert.NotNull(manager.GetLoadedAssetBundle("levels", out error));
            EngineLoop.RunFrame();
            Assert.False(wait.MoveNext());
            Assert.Null(manager.GetLoadedAssetBundle("levels", out error));
            // A bundle that is simply not loaded reports no error.
            Assert.Null(error);

            // Wanted again before a deferred unload is done, it stays.
            Assert.Same(crypt, manager.LoadAsset<GameObject>("levels:Crypt"));
            manager.UnloadAssetBundle("levels", false, true);
            Assert.Same(crypt, manager.LoadAsset<GameObject>("levels:Crypt"));
            EngineLoop.RunFrame();
            Assert.NotNull(manager.GetLoadedAssetBundle("levels", out error));

            // Unloaded at once, it can be loaded from its file again.
            manager.UnloadAssetBundle("levels", false, false);
            Assert.Null(manager.GetLoadedAssetBundle("levels", out error));
            Assert.Same(crypt, manager.LoadAsset<GameObject>("levels:Crypt"));
        }
    }

    [Fact]
    public void AssetManagerFillsItsLibrariesFromTheirBundlesOnceTheBundlesAreReady()
    {
        TestEngine.Fresh();
        using (BundleFolder folder = new BundleFolder())
        {
            GameObject cryptPrefab = EngineLoop.CreatePrefab("Crypt");
            Scene crypt = cryptPrefab.AddComponent<Scene>();
            TestEngine.Set(crypt, "m_id", "crypt");
            TestEngine.Set(crypt, "m_assetGuid", "guid-crypt");
            GameObject twinPrefab = EngineLoop.CreatePrefab("Crypt twin");
            Scene twin = twinPrefab.AddComponent<Scene>();
            TestEngine.Set(twin, "m_id", "crypt");
            TestEngine.Set(twin, "m_assetGuid", "guid-twin");
            folder.Register("scenes", "Assets/Scenes/Crypt.prefab", cryptPrefab, true);
            folder.Register("scenes", "Assets/Scenes/CryptTwin.prefab", twinPrefab, true);
            // This prefab has no Scene component, so it stays out of the Scenes library.
            folder.Register("scenes", "Assets/Scenes/NotAScene.prefab", EngineLoop.CreatePrefab("Not a scene"), true);

            new GameObject("mods").AddComponent<ModManager>();
            AssetManager assets = new GameObject("assets").AddComponent<AssetManager>();
            EngineLoop.RunFrame();
            // The asset manager waits, still loading, while there is no bundle manager to load
            // from.
            Assert.True(assets.IsLoading);

            new GameObject("asset bundles").AddComponent<AssetBundleManager>();
            EngineLoop.RunFrames(5);
            Assert.False(assets.IsLoading);

            // Both are found by guid; by id the first loaded keeps the name.
            Assert.Same(crypt, assets.Scenes.GetByGuid("guid-crypt"));
            Assert.Same(twin, assets.Scenes.GetByGuid("guid-twin"));
            Assert.Same(crypt, assets.Scenes.GetById("crypt"));
            // The twin shares the "crypt" id, so the id-keyed list has one entry although two
            // guids resolve.
            Assert.Single(assets.Scenes.Assets);
            Assert.Empty(assets.Cards.Assets);
        }
    }

    [Fact]
    public void ASceneAskedForAgainWhileLoadingIsLoadedOnceAndAMissingBundleEndsItsLoad()
    {
        TestEngine.Fresh();
        using (BundleFolder folder = new BundleFolder())
        {
            folder.Register("scenes_ui", "Assets/Scenes/UI.unity", EngineLoop.CreatePrefab("ui"));
            AssetBundleManager manager = StartManager();

            AssetBundleLoadLevelOperation held = (AssetBundleLoadLevelOperation)manager.LoadLevelAsync("scenes_ui", "Assets/Scenes/UI.unity", true, false);
            EngineLoop.RunFrames(2);
            // With the last argument false, the load is still unfinished and the scene unloaded
            // after two frames.
            Assert.True(held.MoveNext());
            Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName("UI").isLoaded);

            int scenes = UnityEngine.SceneManagement.SceneManager.sceneCount;
            // The same scene named as bundle:short name gives back the operation already running,
            // so the scene count stays the same.
            AssetBundleLoadOperation again = manager.LoadLevelAsync("scenes_ui:UI", true, true);
            Assert.Same(held, again);
            EngineLoop.RunFrames(2);
            Assert.False(held.MoveNext());
            Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("UI").isLoaded);
            Assert.Equal(scenes, UnityEngine.SceneManagement.SceneManager.sceneCount);

            AssetBundleLoadLevelOperation missing = (AssetBundleLoadLevelOperation)manager.LoadLevelAsync("nosuchbundle:Assets/Scenes/Crypt.unity", true, true);
            EngineLoop.RunFrame();
            Assert.False(missing.MoveNext());
            // For a missing bundle no scene request is ever made.
            Assert.Null(missing.Request);
            Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName("Crypt").IsValid());
        }
    }
}
