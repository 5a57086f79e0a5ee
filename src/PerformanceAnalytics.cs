using UnityEngine;

/// <summary>
/// Measures how smoothly a level plays: between BeginProfiling and StopProfiling each frame's time
/// is taken, and stopping logs the level's frame count, average frame rate and slowest frame.
/// </summary>
public class PerformanceAnalytics : MonoBehaviour, IGlobalSingleton
{
    private static PerformanceAnalytics m_instance;

    private string m_levelName;
    private bool m_profiling;
    private int m_frames;
    private float m_totalTime;
    private float m_slowestFrame;

    public static PerformanceAnalytics Instance
    {
        get { return m_instance; }
    }

    public bool HasInstance
    {
        get { return m_instance != null; }
    }

    private void Awake()
    {
        m_instance = this;
    }

    private void OnDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    private void Update()
    {
        if (!m_profiling)
        {
            return;
        }

        float frameTime = Time.unscaledDeltaTime;
        m_frames++;
        m_totalTime += frameTime;
        m_slowestFrame = Mathf.Max(m_slowestFrame, frameTime);
    }

    public void BeginProfiling(string a_levelName)
    {
        m_levelName = a_levelName;
        m_profiling = true;
        m_frames = 0;
        m_totalTime = 0f;
        m_slowestFrame = 0f;
    }

    /// <summary>
    /// Ends the measuring and logs it; nothing is logged when nothing was being measured.
    /// </summary>
    public void StopProfiling()
    {
        if (!m_profiling)
        {
            return;
        }

        m_profiling = false;
        float averageFps = m_totalTime > 0f ? m_frames / m_totalTime : 0f;
        Debug.Log("[Performance] " + m_levelName + ": " + m_frames + " frames, " + averageFps.ToString("0.0") + " fps on average, slowest frame " + (m_slowestFrame * 1000f).ToString("0.0") + " ms");
    }
}
