using System;
using UnityEngine;

/// <summary>
/// The stamp of the build being played, written by the build into the "buildstamp" text resource
/// as JSON. Stamp is null while the build has none.
/// </summary>
public class BuildStampManager : MonoBehaviour, IGlobalSingleton
{
    [Serializable]
    public class BuildStamp
    {
        public int SvnRevision;
        public string BuildVersion;
    }

    private const string k_resourceName = "buildstamp";

    private static BuildStampManager m_instance;

    private BuildStamp m_stamp;

    public static BuildStampManager Instance
    {
        get { return m_instance; }
    }

    public bool HasInstance
    {
        get { return m_instance != null; }
    }

    public BuildStamp Stamp
    {
        get { return m_stamp; }
    }

    private void Awake()
    {
        m_instance = this;

        TextAsset stamp = Resources.Load<TextAsset>(k_resourceName);
        if (stamp != null)
        {
            m_stamp = JsonUtility.FromJson<BuildStamp>(stamp.text);
        }
        else
        {
            Debug.LogWarning("This build has no build stamp");
        }
    }

    private void OnDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
        }
    }
}
