using UnityEngine;

/// <summary>
/// A full-screen colour over the camera's image. Fades move its colour (alpha included) toward a
/// target over a time in real seconds, so they run while the game is paused.
/// </summary>
public class CameraFade : MonoBehaviour
{
    private Color m_colour = Color.clear;
    private Color m_fromColour = Color.clear;
    private Color m_toColour = Color.clear;
    private float m_fadeTime;
    private float m_fadeDuration;
    private bool m_isFading;

    public bool IsFading
    {
        get { return m_isFading; }
    }

    /// <summary>
    /// Covers the image with the colour, at once or over a_time seconds.
    /// </summary>
    public void FadeToColor(Color a_colour, float a_time = 0f)
    {
        StartFade(a_colour, a_time);
    }

    /// <summary>
    /// Uncovers the image over a_time seconds.
    /// </summary>
    public void FadeOut(float a_time)
    {
        Color clear = m_colour;
        clear.a = 0f;
        StartFade(clear, a_time);
    }

    public void ClearFade()
    {
        m_isFading = false;
        m_colour = Color.clear;
    }

    private void StartFade(Color a_colour, float a_time)
    {
        m_fromColour = m_colour;
        m_toColour = a_colour;
        m_fadeTime = 0f;
        m_fadeDuration = a_time;
        m_isFading = a_time > 0f;
        if (!m_isFading)
        {
            m_colour = a_colour;
        }
    }

    private void Update()
    {
        if (!m_isFading)
        {
            return;
        }

        m_fadeTime += Time.unscaledDeltaTime;
        float t = Mathf.Clamp01(m_fadeTime / m_fadeDuration);
        m_colour = Color.Lerp(m_fromColour, m_toColour, t);
        if (t >= 1f)
        {
            m_isFading = false;
        }
    }
}
