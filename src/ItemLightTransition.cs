/*
 * Sets a light to full intensity on creation and holds it there for FadeTime. It then fades the
 * light linearly to zero over another FadeTime and destroys the GameObject.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Light))]
public class ItemLightTransition : MonoBehaviour {
    const float DestroyTime = 3.0f;
    const float FadeTime = 1.5f;
    const float LightFullIntensity = 3.0f;

    Light m_light;

    void Awake() {
        m_light = GetComponent<Light>();
        m_light.intensity = LightFullIntensity;
    }

    private IEnumerator Start() {
        yield return new WaitForSeconds(FadeTime);
        StartCoroutine(FadeAndDestroy(FadeTime));
    }

    IEnumerator FadeAndDestroy(float a_fadeTime) {
        float timeLeft = a_fadeTime;
        // Remaining time times 1/fadeTime runs from 1 down to 0. For example, with 0.75 s left of
        // 1.5, the intensity is 3 × 0.5 = 1.5.
        float fraction = 1.0f / a_fadeTime;
        while (timeLeft > 0.0f) {
            float progress = timeLeft * fraction;
            m_light.intensity = LightFullIntensity * progress;
            timeLeft -= Time.deltaTime;
            yield return null;
        }
        // The last loop pass can leave a small positive intensity, so zero is set explicitly
        // before destroying.
        m_light.intensity = 0.0f;
        Destroy(this.gameObject);
    }
}
