using System;
using UnityEngine;

/// <summary>
/// Loads one asset from a bundle. The asset request is issued once the manager has the bundle;
/// until then each Update asks again.
/// </summary>
public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
{
    protected string m_AssetBundleName;
    protected string m_AssetName;
    protected string m_DownloadingError;
    protected Type m_Type;
    protected AssetBundleRequest m_Request = null;

    public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, Type type)
    {
        m_AssetBundleName = bundleName;
        m_AssetName = assetName;
        m_Type = type;
    }

    /// <summary>
    /// Null until the request is done. A component type is taken from the GameObject loaded.
    /// </summary>
    public override T GetAsset<T>()
    {
        if (m_Request == null || !m_Request.isDone)
        {
            return null;
        }

        UnityEngine.Object asset = m_Request.asset;
        T result = asset as T;
        if (result == null && typeof(Component).IsAssignableFrom(typeof(T)))
        {
            GameObject go = asset as GameObject;
            if (go != null)
            {
                result = go.GetComponent<T>();
            }
        }
        return result;
    }

    public override bool Update()
    {
        // The request is issued once. Later calls do nothing.
        if (m_Request != null)
        {
            return false;
        }

        LoadedAssetBundle bundle = AssetBundleManager.Instance.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
        if (bundle != null)
        {
            m_Request = bundle.m_AssetBundle.LoadAssetAsync(m_AssetName, m_Type);
            return false;
        }
        return true;
    }

    /// <summary>
    /// A bundle error ends the operation only while no request was started.
    /// </summary>
    public override bool IsDone()
    {
        if (m_Request == null && m_DownloadingError != null)
        {
            Debug.LogError(m_DownloadingError);
            return true;
        }

        return m_Request != null && m_Request.isDone;
    }

    public override string ToString()
    {
        return "Load asset " + m_AssetName + " (" + m_Type.Name + ") from " + m_AssetBundleName;
    }
}
