using System.Collections;
using UnityEngine;

/// <summary>
/// Fades its light up to the intensity it was placed with, or down to dark.
/// </summary>
[RequireComponent(typeof(Light))]
public class LightIntensityTween : MonoBehaviour
{
    [SerializeField] private float m_duration = 0.5f;
    [SerializeField] private GoEaseType m_easeType = GoEaseType.QuadInOut;

    private Light m_light;
    private float m_onIntensity;
    private GoTween m_tween;

    private void Awake()
    {
        m_light = GetComponent<Light>();
        m_onIntensity = m_light.intensity;
    }

    /// <summary>
    /// Fades the light up after a_delay seconds.
    /// </summary>
    public void Show(float a_delay)
    {
        StopAllCoroutines();
        StartCoroutine(FadeTo(m_onIntensity, a_delay));
    }

    public void Hide()
    {
        StopAllCoroutines();
        StartCoroutine(FadeTo(0f, 0f));
    }

    private IEnumerator FadeTo(float a_intensity, float a_delay)
    {
        if (a_delay > 0f)
        {
            yield return new WaitForSeconds(a_delay);
        }

        if (m_tween != null)
        {
            m_tween.destroy();
        }
        m_tween = Go.to(m_light, m_duration, new GoTweenConfig()
            .addTweenProperty(new LightIntensityPropertyTween(a_intensity))
            .setEaseType(m_easeType));
    }
}
