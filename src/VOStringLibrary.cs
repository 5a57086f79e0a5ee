using UnityEngine;

/// <summary>
/// String library for the subtitles of the voice clips.
/// </summary>
[ExecuteInEditMode]
public class VOStringLibrary : StringLibrary
{
    private static VOStringLibrary m_instance;

    public static VOStringLibrary Instance { get { return m_instance; } }

    public override void Awake()
    {
        m_instance = this;
        base.Awake();
    }

    protected override void OnDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
        }
        base.OnDestroy();
    }
}
