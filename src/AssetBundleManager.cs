using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads asset bundles by name from the bundle folder (StreamingAssets/&lt;platform&gt;/) and their
/// assets and scenes, through load operations that it steps each frame. It counts as initialised
/// once the folder's manifest (the bundle named after the platform) is loaded.
///
/// A reference to a bundled asset is one string, "bundle:asset path", e.g.
/// "encounters:Assets/Encounters/Wolves.prefab".
/// </summary>
public class AssetBundleManager : MonoBehaviour
{
    private const char k_refSeparator = ':';
    private const string k_manifestAssetName = "AssetBundleManifest";

    private static AssetBundleManager m_instance;

    private string m_baseDownloadingURL;
    private AssetBundleManifest m_assetBundleManifest;

    private readonly Dictionary<string, LoadedAssetBundle> m_loadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
    private readonly Dictionary<string, AssetBundleCreateRequest> m_creatingAssetBundles = new Dictionary<string, AssetBundleCreateRequest>();
    private readonly Dictionary<string, string> m_downloadingErrors = new Dictionary<string, string>();
    private readonly List<AssetBundleLoadOperation> m_inProgressOperations = new List<AssetBundleLoadOperation>();
    private readonly List<PendingUnload> m_bundlesToUnload = new List<PendingUnload>();

    /// <summary>
    /// A deferred unload, done by Update one a frame.
    /// </summary>
    private struct PendingUnload
    {
        public string BundleName;
        public bool UnloadAllLoadedObjects;
    }

    public static AssetBundleManager Instance
    {
        get { return m_instance; }
    }

    /// <summary>
    /// The bundle folder, ending with '/'.
    /// </summary>
    public string BaseDownloadingURL
    {
        get { return m_baseDownloadingURL; }
    }

    public AssetBundleManifest AssetBundleManifestObject
    {
        get { return m_assetBundleManifest; }
        set { m_assetBundleManifest = value; }
    }

    private static string PlatformFolderName
    {
        get
        {
            switch (Application.platform)
            {
                case RuntimePlatform.WindowsPlayer:
                    return "Windows";
                case RuntimePlatform.OSXPlayer:
                    return "OSX";
                default:
                    return "Linux";
            }
        }
    }

    private void Awake()
    {
        m_instance = this;
        m_baseDownloadingURL = Path.Combine(Application.streamingAssetsPath, PlatformFolderName).Replace('\\', '/') + "/";
    }

    private void Start()
    {
        // The manifest bundle is named after the platform folder.
        string manifestBundleName = PlatformFolderName;
        LoadAssetBundle(manifestBundleName);
        m_inProgressOperations.Add(new AssetBundleLoadManifestOperation(manifestBundleName, k_manifestAssetName, typeof(AssetBundleManifest)));
    }

    /// <summary>
    /// The bundles go with the manager that loaded them, so that a new one (after a restart) can
    /// load them again.
    /// </summary>
    private void OnDestroy()
    {
        foreach (LoadedAssetBundle bundle in m_loadedAssetBundles.Values)
        {
            bundle.m_AssetBundle.Unload(false);
        }

        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    public bool IsInitialized()
    {
        return m_assetBundleManifest != null;
    }

    #region References

    /// <summary>
    /// The asset path of a reference, or null when it names none.
    /// </summary>
    public static string RefToAsset(string a_ref)
    {
        string bundleName;
        string assetName;
        RefToBundleAndAsset(a_ref, out bundleName, out assetName);
        return assetName;
    }

    /// <summary>
    /// Splits "bundle:asset path" in its two names. Both are null when the reference has no
    /// bundle or no asset.
    /// </summary>
    public static void RefToBundleAndAsset(string a_ref, out string a_bundleName, out string a_assetName)
    {
        a_bundleName = null;
        a_assetName = null;
        if (string.IsNullOrEmpty(a_ref))
        {
            return;
        }

        int separator = a_ref.IndexOf(k_refSeparator);
        if (separator <= 0 || separator == a_ref.Length - 1)
        {
            return;
        }

        a_bundleName = a_ref.Substring(0, separator);
        a_assetName = a_ref.Substring(separator + 1);
    }

    #endregion

    #region Bundles

    /// <summary>
    /// The bundle once it is loaded, else null. a_error tells why a bundle that failed to load
    /// never will.
    /// </summary>
    public LoadedAssetBundle GetLoadedAssetBundle(string a_assetBundleName, out string a_error)
    {
        if (m_downloadingErrors.TryGetValue(a_assetBundleName, out a_error))
        {
            return null;
        }

        LoadedAssetBundle bundle;
        m_loadedAssetBundles.TryGetValue(a_assetBundleName, out bundle);
        return bundle;
    }

    /// <summary>
    /// Starts loading the bundle, or adds a reference to it when it is loaded or loading already.
    /// </summary>
    private void LoadAssetBundle(string a_assetBundleName)
    {
        // A bundle waiting to be unloaded is wanted again.
        m_bundlesToUnload.RemoveAll(p => p.BundleName == a_assetBundleName);

        LoadedAssetBundle bundle;
        if (m_loadedAssetBundles.TryGetValue(a_assetBundleName, out bundle))
        {
            bundle.m_ReferencedCount++;
            return;
        }

        if (m_creatingAssetBundles.ContainsKey(a_assetBundleName))
        {
            return;
        }

        // A failed bundle is tried again on a new request.
        m_downloadingErrors.Remove(a_assetBundleName);
        m_creatingAssetBundles.Add(a_assetBundleName, AssetBundle.LoadFromFileAsync(m_baseDownloadingURL + a_assetBundleName));
    }

    /// <summary>
    /// Loads the bundle at once (finishing a load already under way), adding a reference.
    /// </summary>
    private LoadedAssetBundle LoadAssetBundleNow(string a_assetBundleName)
    {
        LoadAssetBundle(a_assetBundleName);
        FinishCreating(a_assetBundleName);

        string error;
        LoadedAssetBundle bundle = GetLoadedAssetBundle(a_assetBundleName, out error);
        if (error != null)
        {
            Debug.LogError(error);
        }
        return bundle;
    }

    private void FinishCreating(string a_assetBundleName)
    {
        AssetBundleCreateRequest request;
        if (!m_creatingAssetBundles.TryGetValue(a_assetBundleName, out request))
        {
            return;
        }

        m_creatingAssetBundles.Remove(a_assetBundleName);
        if (request.assetBundle == null)
        {
            m_downloadingErrors[a_assetBundleName] = "Failed to load asset bundle " + a_assetBundleName + " from " + m_baseDownloadingURL;
        }
        else
        {
            m_loadedAssetBundles.Add(a_assetBundleName, new LoadedAssetBundle(request.assetBundle));
        }
    }

    /// <summary>
    /// Drops one reference to the bundle; with the last one gone the bundle is unloaded, at once
    /// or, deferred, by a later frame (WaitForNoBundlesToUnload waits for those).
    /// </summary>
    public void UnloadAssetBundle(string a_assetBundleName, bool a_unloadAllLoadedObjects, bool a_deferred)
    {
        if (string.IsNullOrEmpty(a_assetBundleName))
        {
            return;
        }

        LoadedAssetBundle bundle;
        if (!m_loadedAssetBundles.TryGetValue(a_assetBundleName, out bundle))
        {
            return;
        }

        if (--bundle.m_ReferencedCount > 0)
        {
            return;
        }

        if (a_deferred)
        {
            PendingUnload pending = new PendingUnload();
            pending.BundleName = a_assetBundleName;
            pending.UnloadAllLoadedObjects = a_unloadAllLoadedObjects;
            m_bundlesToUnload.Add(pending);
        }
        else
        {
            UnloadNow(a_assetBundleName, a_unloadAllLoadedObjects);
        }
    }

    private void UnloadNow(string a_assetBundleName, bool a_unloadAllLoadedObjects)
    {
        LoadedAssetBundle bundle;
        if (m_loadedAssetBundles.TryGetValue(a_assetBundleName, out bundle))
        {
            bundle.m_AssetBundle.Unload(a_unloadAllLoadedObjects);
            m_loadedAssetBundles.Remove(a_assetBundleName);
        }
    }

    public IEnumerator WaitForNoBundlesToUnload()
    {
        while (m_bundlesToUnload.Count > 0)
        {
            yield return null;
        }
    }

    #endregion

    #region Assets

    public T LoadAsset<T>(string a_ref) where T : UnityEngine.Object
    {
        string bundleName;
        string assetName;
        RefToBundleAndAsset(a_ref, out bundleName, out assetName);
        return LoadAsset<T>(bundleName, assetName);
    }

    /// <summary>
    /// Loads the asset now, loading its bundle first if need be. Null when either is missing.
    /// </summary>
    public T LoadAsset<T>(string a_assetBundleName, string a_assetName) where T : UnityEngine.Object
    {
        if (string.IsNullOrEmpty(a_assetBundleName))
        {
            return null;
        }

        LoadedAssetBundle bundle = LoadAssetBundleNow(a_assetBundleName);
        if (bundle == null)
        {
            return null;
        }
        return bundle.m_AssetBundle.LoadAsset(a_assetName, typeof(T)) as T;
    }

    public AssetBundleLoadAssetOperation LoadAssetAsync<T>(string a_ref) where T : UnityEngine.Object
    {
        string bundleName;
        string assetName;
        RefToBundleAndAsset(a_ref, out bundleName, out assetName);
        return LoadAssetAsync<T>(bundleName, assetName);
    }

    /// <summary>
    /// Null when no bundle is named; else an operation that is done once the asset is loaded (or
    /// its bundle failed).
    /// </summary>
    public AssetBundleLoadAssetOperation LoadAssetAsync<T>(string a_assetBundleName, string a_assetName) where T : UnityEngine.Object
    {
        if (string.IsNullOrEmpty(a_assetBundleName))
        {
            return null;
        }

        LoadAssetBundle(a_assetBundleName);
        AssetBundleLoadAssetOperation operation = new AssetBundleLoadAssetOperationFull(a_assetBundleName, a_assetName, typeof(T));
        m_inProgressOperations.Add(operation);
        return operation;
    }

    /// <summary>
    /// Every asset of the bundle of the type.
    /// </summary>
    public AssetBundleLoadAllAssetsOperation LoadAllAssetsAsync(string a_assetBundleName, Type a_type)
    {
        LoadAssetBundle(a_assetBundleName);
        AssetBundleLoadAllAssetsOperation operation = new AssetBundleLoadAllAssetsOperationFull(a_assetBundleName, a_type);
        m_inProgressOperations.Add(operation);
        return operation;
    }

    #endregion

    #region Levels

    public AssetBundleLoadOperation LoadLevelAsync(string a_sceneRef, bool a_isAdditive, bool a_allowSceneActivation)
    {
        string bundleName;
        string assetName;
        RefToBundleAndAsset(a_sceneRef, out bundleName, out assetName);
        return LoadLevelAsync(bundleName, assetName, a_isAdditive, a_allowSceneActivation);
    }

    /// <summary>
    /// Loads the scene from the bundle. A scene already being loaded is not loaded twice: its
    /// operation is handed back, allowed to activate if this call allows it.
    /// </summary>
    public AssetBundleLoadOperation LoadLevelAsync(string a_assetBundleName, string a_levelName, bool a_isAdditive, bool a_allowSceneActivation = true)
    {
        if (string.IsNullOrEmpty(a_assetBundleName))
        {
            return null;
        }

        string sceneName = Path.GetFileNameWithoutExtension(a_levelName);
        foreach (AssetBundleLoadOperation inProgress in m_inProgressOperations)
        {
            AssetBundleLoadLevelOperation levelOperation = inProgress as AssetBundleLoadLevelOperation;
            if (levelOperation != null && levelOperation.AssetBundleName == a_assetBundleName && levelOperation.LevelName == sceneName)
            {
                if (a_allowSceneActivation)
                {
                    levelOperation.AllowSceneActivation = true;
                }
                return levelOperation;
            }
        }

        LoadAssetBundle(a_assetBundleName);
        AssetBundleLoadOperation operation = new AssetBundleLoadLevelOperation(a_assetBundleName, a_levelName, a_isAdditive, a_allowSceneActivation);
        m_inProgressOperations.Add(operation);
        return operation;
    }

    /// <summary>
    /// Loads the scene without handing back the operation; Update carries it through.
    /// </summary>
    public void LoadLevel(string a_sceneRef, bool a_isAdditive, bool a_allowSceneActivation)
    {
        LoadLevelAsync(a_sceneRef, a_isAdditive, a_allowSceneActivation);
    }

    #endregion

    public void LogInProgressOperations()
    {
        Debug.Log("[AssetBundleManager] " + m_inProgressOperations.Count + " operation(s) in progress");
        foreach (AssetBundleLoadOperation operation in m_inProgressOperations)
        {
            Debug.Log("[AssetBundleManager]   " + operation);
        }
    }

    private void Update()
    {
        foreach (string bundleName in new List<string>(m_creatingAssetBundles.Keys))
        {
            if (m_creatingAssetBundles[bundleName].isDone)
            {
                FinishCreating(bundleName);
            }
        }

        // An operation is stepped until it is done, then dropped.
        for (int i = 0; i < m_inProgressOperations.Count;)
        {
            AssetBundleLoadOperation operation = m_inProgressOperations[i];
            operation.Update();
            if (operation.IsDone())
            {
                m_inProgressOperations.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }

        if (m_bundlesToUnload.Count > 0)
        {
            PendingUnload pending = m_bundlesToUnload[0];
            m_bundlesToUnload.RemoveAt(0);
            UnloadNow(pending.BundleName, pending.UnloadAllLoadedObjects);
        }
    }
}
