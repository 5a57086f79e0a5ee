/*
 * Animates a light's intensity every frame between MinIntensity and MaxIntensity, using a sine
 * wave or Perlin noise of time scaled by FlickerSpeed. With HardCutoff set, the light snaps
 * between the two extremes instead of blending.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class LightFlicker : MonoBehaviour {
    public float MaxIntensity = 1.0f;

    public float MinIntensity = 0.0f;

    public float FlickerSpeed = 1.0f;

    public FlickerStyle Style;

    [Range(0.0f, 1.0f)]
    public float Cutoff = 0.5f;

    public bool HardCutoff;

    Light m_light;

    void Awake() {
        m_light = GetComponent<Light>();
    }

    void Update() {
        switch (Style) {
        case FlickerStyle.Sin:
            if (HardCutoff) {
                // The sine is remapped from -1..1 to 0..1 so it can be compared with Cutoff. With
                // Cutoff 0.5, the light sits at max for half of each period.
                m_light.intensity = Mathf.Sin(Time.time * FlickerSpeed) * 0.5f + 0.5f > Cutoff ? MaxIntensity : MinIntensity;
            }
            else {
                m_light.intensity = Mathf.Lerp(MinIntensity, MaxIntensity, Mathf.Sin(Time.time * FlickerSpeed) * 0.5f + 0.5f);
            }
            break;
        case FlickerStyle.Noise:
            if (HardCutoff) {
                m_light.intensity = Mathf.PerlinNoise(Time.time * FlickerSpeed, 0) > Cutoff ? MaxIntensity : MinIntensity;
            }
            else {
                m_light.intensity = Mathf.Lerp(MinIntensity, MaxIntensity, Mathf.PerlinNoise(Time.time * FlickerSpeed, 0));
            }
            break;
        }
    }

    public enum FlickerStyle
    {
        Sin = 0,
        Noise
    }
}
