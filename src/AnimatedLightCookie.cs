using UnityEngine;

/// <summary>
/// Light cookie animator - supply a list of textures and an animation fps and it will
/// make a nice light cookie animation.
/// </summary>
[RequireComponent(typeof(Light))]
public class AnimatedLightCookie : MonoBehaviour
{
    [SerializeField]
    private Texture2D[] m_cookies;

    [SerializeField]
    private int m_fps = 15;

    private Light m_light;

    private float m_secondsUntilChange;

    private int m_currentCookieIndex;

    // Use this for initialization
    private void Start()
    {
        // RequireComponent normally guarantees the Light. The null check disables the component
        // rather than letting Update throw.
        m_light = GetComponent<Light>();
        if (m_light == null)
        {
            enabled = false;
            return;
        }

        // For example, 15 fps gives 1/15 ≈ 0.067 s per cookie.
        m_secondsUntilChange = (m_fps != 0) ? 1.0f / m_fps : 0.0f;
        if (m_cookies.Length > 0)
        {
            m_currentCookieIndex = 0;
            m_light.cookie = m_cookies[m_currentCookieIndex];
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // Negative fps is clamped to 0, and 0 pauses the animation on its current cookie.
        m_fps = Mathf.Clamp(m_fps, 0, int.MaxValue);
        if (m_fps == 0 || m_cookies.Length == 0)
        {
            return;
        }

        m_secondsUntilChange -= Time.deltaTime;
        // Loops so that long frames skip cookies and keep the rate. At 15 fps a 0.2 s frame
        // advances three cookies.
        while (m_secondsUntilChange <= 0.0f)
        {
            // Increase time to next change according to rate.
            m_secondsUntilChange += (1.0f / m_fps);

            // Go to next cookie
            m_currentCookieIndex++;
            if (m_currentCookieIndex >= m_cookies.Length)
            {
                m_currentCookieIndex = 0;
            }

            m_light.cookie = m_cookies[m_currentCookieIndex];
        }
    }
}
