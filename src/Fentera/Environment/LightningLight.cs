/*
 * Drives a Light through a lightning flash. While enabled, the component registers with
 * LightningManager. When the manager passes in a LightningSource, a coroutine lifts the intensity
 * above its resting value for that source's StrikeTime, following the source's brightness curve
 * plus Perlin flicker, and then puts the resting value back. If a new strike arrives mid-flash,
 * the old coroutine is cancelled and the saved intensity is restored first, so the new strike
 * captures the true resting value rather than a flash value.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

namespace Fentera.Environment {
    [RequireComponent(typeof(Light))]
    public class LightningLight : MonoBehaviour {
        [SerializeField]
        [Range(0.0f, 30.0f)]
        private float m_strikeLightIntensity = 1.0f;

        private Light m_light;

        private LightningSource m_currentSource;

        private Coroutine m_strikeCoroutine;

        /// <summary>
        /// Resting intensity saved as a field so that StartStrikeLighting can restore it when it
        /// cancels a strike that is still running.
        /// </summary>
        private float m_originalLightIntensity;

        private bool m_isStriking;

        public float StrikeLightIntensity {
            get { return m_strikeLightIntensity; }
            set { m_strikeLightIntensity = value; }
        }

        /// <summary>
        /// The Light is fetched before registering, so it is set by the time the manager can call
        /// StartStrikeLighting.
        /// </summary>
        private void OnEnable() {
            m_light = GetComponent<Light>();
            LightningManager.AddLight(this);
        }

        private void OnDisable() {
            LightningManager.RemoveLight(this);
        }

        /// <summary>
        /// A strike still running is stopped and its light put back before the new one starts.
        /// </summary>
        public void StartStrikeLighting( LightningSource a_source ) {
            if (m_isStriking) {
                if (m_strikeCoroutine != null) {
                    StopCoroutine(m_strikeCoroutine);
                }
                if (m_light != null) {
                    m_light.intensity = m_originalLightIntensity;
                }
                m_isStriking = false;
            }
            m_currentSource = a_source;
            m_strikeCoroutine = StartCoroutine(ProcessStrikeLighting());
        }

        private IEnumerator ProcessStrikeLighting() {
            if (m_light != null && m_currentSource != null) {
                float originalLightIntensity = m_light.intensity;
                m_originalLightIntensity = originalLightIntensity;
                m_isStriking = true;
                float strikeLightIntensity = m_light.intensity + StrikeLightIntensity;

                float strikeTime = m_currentSource != null ? m_currentSource.StrikeTime : 5.0f;

                float timeLeft = 0.0f;
                while (timeLeft < strikeTime) {
                    if (m_light != null && m_currentSource != null) {
                        float progress = timeLeft / strikeTime;

                        float perlinNoise = Mathf.PerlinNoise(Time.time * m_currentSource.StrikeLightFlickerSpeed, 0);
                        // Remaps the noise from 0..1 to -strength..+strength, so the flicker can
                        // dim the flash as well as brighten it.
                        perlinNoise = Mathf.Lerp(-m_currentSource.StrikeLightFlickerStrength, m_currentSource.StrikeLightFlickerStrength, perlinNoise);
                        // Example: a resting intensity of 2 with StrikeLightIntensity 5 gives a
                        // target of 7. A curve value of 0.6 with flicker -0.1 clamps to 0.5, which
                        // gives 4.5.
                        m_light.intensity = Mathf.Lerp(originalLightIntensity, strikeLightIntensity, Mathf.Clamp01(m_currentSource.StrikeBrightnessCurve.Evaluate(progress) + perlinNoise));

                        // Time is added after sampling, so the first frame evaluates progress 0
                        // and progress 1 is not reached inside the loop.
                        timeLeft += Time.deltaTime;
                        yield return null;
                    }
                    else {
                        // Exits at once if the light or source is gone. m_isStriking stays set, so
                        // the next StartStrikeLighting still restores the saved intensity.
                        yield break;
                    }
                }

                if( m_light != null ) {
                    m_light.intensity = originalLightIntensity;
                }
                m_isStriking = false;
            }
        }
    }
}
