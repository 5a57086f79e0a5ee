using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads a scene from a bundle. The scene load starts once the manager has the bundle; whether
/// the scene may activate can be changed before or after that.
/// </summary>
public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
{
    protected string m_AssetBundleName;
    protected string m_LevelName;
    protected bool m_IsAdditive;
    protected string m_DownloadingError;
    protected AsyncOperation m_Request;
    private bool m_allowSceneActivation;

    public AssetBundleLoadLevelOperation(string assetbundleName, string levelName, bool isAdditive, bool allowSceneActivation)
    {
        m_AssetBundleName = assetbundleName;
        // A full asset path ("Assets/Scenes/UI.unity") and a bare scene name ("UI") name the
        // same scene.
        m_LevelName = Path.GetFileNameWithoutExtension(levelName);
        m_IsAdditive = isAdditive;
        m_allowSceneActivation = allowSceneActivation;
    }

    public string AssetBundleName
    {
        get { return m_AssetBundleName; }
    }

    public string LevelName
    {
        get { return m_LevelName; }
    }

    /// <summary>
    /// The scene load, null until the bundle is in.
    /// </summary>
    public AsyncOperation Request
    {
        get { return m_Request; }
    }

    public bool AllowSceneActivation
    {
        get { return m_allowSceneActivation; }
        set
        {
            m_allowSceneActivation = value;
            if (m_Request != null)
            {
                m_Request.allowSceneActivation = value;
            }
        }
    }

    public override bool Update()
    {
        if (m_Request != null)
        {
            return false;
        }

        LoadedAssetBundle bundle = AssetBundleManager.Instance.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
        if (bundle != null)
        {
            m_Request = SceneManager.LoadSceneAsync(m_LevelName, m_IsAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
            m_Request.allowSceneActivation = m_allowSceneActivation;
            return false;
        }
        return true;
    }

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
        return "Load level " + m_LevelName + " from " + m_AssetBundleName
            + (m_Request == null ? " (waiting for bundle)" : " (" + (int)(m_Request.progress * 100f) + "%, activation " + (m_allowSceneActivation ? "allowed" : "held") + ")");
    }
}
