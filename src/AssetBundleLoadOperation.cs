/*
 * Wraps asset bundle loads as IEnumerator objects so a coroutine can yield on them until they
 * finish. MoveNext only reports whether IsDone is still false, while Update is the separate step
 * in which subclasses start work, returning true while they still wait and false once nothing more
 * is needed. Simulation variants finish at once with an object they already hold. The all-assets
 * variant waits for its bundle before starting an asynchronous load, and the manifest variant
 * stores the loaded manifest on AssetBundleManager.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public abstract class AssetBundleLoadOperation : IEnumerator
{
    public object Current
    {
        get { return null; }
    }
    /// <summary>
    /// MoveNext never advances anything itself; progress comes only from Update calls.
    /// </summary>
    public bool MoveNext()
    {
        return !IsDone();
    }

    public void Reset() { }

    public abstract bool Update();

    public abstract bool IsDone();
}

public class AssetBundleLoadLevelSimulationOperation : AssetBundleLoadOperation
{
    public AssetBundleLoadLevelSimulationOperation()
    {}

    public override bool Update()
    { return false; }

    public override bool IsDone()
    { return true; }
}

public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
{
    public abstract T GetAsset<T>() where T : UnityEngine.Object;
}

public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
{
    private UnityEngine.Object m_SimulatedObject;

    public AssetBundleLoadAssetOperationSimulation(UnityEngine.Object simulatedObject)
    {
        m_SimulatedObject = simulatedObject;
    }

    /// <summary>
    /// For a component type, the held object is returned when it already is that component;
    /// otherwise it is treated as a GameObject and the component is fetched from it. Other types
    /// are a plain cast, giving null on a mismatch.
    /// </summary>
    public override T GetAsset<T>()
    {
        if (typeof(Component).IsAssignableFrom(typeof(T)))
        {
            var asset = m_SimulatedObject as T;
            if (asset != null)
            {
                return asset;
            }
            var go = m_SimulatedObject as GameObject;
            return go.GetComponent<T>();
        }
        else
        {
            return m_SimulatedObject as T;
        }
    }

    public override bool Update() { return false; }

    public override bool IsDone() { return true; }
}

public abstract class AssetBundleLoadAllAssetsOperation : AssetBundleLoadOperation
{
    public abstract T[] GetAllAssets<T>() where T : UnityEngine.Object;
}

public class AssetBundleLoadAllAssetsOperationFull : AssetBundleLoadAllAssetsOperation
{
    protected string m_AssetBundleName;
    protected string m_DownloadingError;
    protected Type m_Type;
    protected AssetBundleRequest m_Request = null;

    public AssetBundleLoadAllAssetsOperationFull(string bundleName, Type type)
    {
        m_AssetBundleName = bundleName;
        m_Type = type;
    }

    /// <summary>
    /// Null until Update has started the request, or while it has no assets; otherwise only assets
    /// of type T are kept, so mixed results are filtered rather than cast.
    /// </summary>
    public override T[] GetAllAssets<T>()
    {
        return (m_Request == null || m_Request.allAssets == null) ? null : m_Request.allAssets.OfType<T>().ToArray();
    }

    /// <summary>
    /// Starts the load once, on the first call where AssetBundleManager reports the bundle as
    /// loaded; any error it reports is kept in m_DownloadingError for IsDone.
    /// </summary>
    public override bool Update()
    {
        if (m_Request != null)
            return false;

        LoadedAssetBundle bundle = AssetBundleManager.Instance.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
        if (bundle != null)
        {
            m_Request = bundle.m_AssetBundle.LoadAllAssetsAsync(m_Type);
            return false;
        }
        else
        {
            return true;
        }
    }

    public override bool IsDone()
    {
        // Return if meeting downloading error.
        // m_DownloadingError might come from the dependency downloading.
        if (m_Request == null && m_DownloadingError != null)
        {
            Debug.LogError(m_DownloadingError);
            return true;
        }

        return m_Request != null && m_Request.isDone;
    }
}

public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
{
    public AssetBundleLoadManifestOperation(string bundleName, string assetName, Type type)
        : base(bundleName, assetName, type)
    {
    }

    public override bool Update()
    {
        base.Update();

        if (m_Request != null && m_Request.isDone)
        {
            AssetBundleManager.Instance.AssetBundleManifestObject = this.GetAsset<AssetBundleManifest>();
            return false;
        }
        else
        {
            return true;
        }
    }
}
