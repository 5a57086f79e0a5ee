using UnityEngine;

/// <summary>
/// The challenge's hourglass. The challenge sets whether it has sand and how far the sand has run
/// (0 to 1); every hourglass on screen shows that state.
/// </summary>
public class HourglassController : MonoBehaviour
{
    [SerializeField] private GameObject m_sand;
    [SerializeField] private Transform m_topSand;
    [SerializeField] private Transform m_bottomSand;

    private static bool s_hasSand;
    private static float s_progress;

    public static bool HasSand
    {
        set { s_hasSand = value; }
    }

    public static float Progress
    {
        set { s_progress = Mathf.Clamp01(value); }
    }

    private void Update()
    {
        m_sand.SetActive(s_hasSand);
        m_topSand.localScale = new Vector3(1f, 1f - s_progress, 1f);
        m_bottomSand.localScale = new Vector3(1f, s_progress, 1f);
    }
}
