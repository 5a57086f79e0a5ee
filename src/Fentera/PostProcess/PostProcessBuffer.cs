using System.Collections;
using UnityEngine;

namespace Fentera.PostProcess
{
    /// <summary>
    /// A camera effect with a fade intensity: 1 leaves the image as it is, lower values let the
    /// effect show. Fades move the intensity over time.
    /// </summary>
    public class PostProcessBuffer : MonoBehaviour
    {
        [SerializeField, Range(0f, 1f)] private float m_fadeIntensity = 1f;

        public float FadeIntensity
        {
            get { return m_fadeIntensity; }
            set { m_fadeIntensity = value; }
        }

        /// <summary>
        /// Moves the intensity from where it is to a_intensity over a_time seconds.
        /// </summary>
        public IEnumerator FadeIn(float a_time, float a_intensity)
        {
            yield return FadeTo(a_time, a_intensity);
        }

        /// <summary>
        /// Moves the intensity to 1 over a_time seconds, then optionally switches the effect off.
        /// </summary>
        public IEnumerator FadeOut(float a_time, bool a_disableOnFinish)
        {
            yield return FadeTo(a_time, 1f);

            if (a_disableOnFinish)
            {
                enabled = false;
            }
        }

        private IEnumerator FadeTo(float a_time, float a_intensity)
        {
            float time = 0f;
            float start = m_fadeIntensity;
            while (time < a_time)
            {
                m_fadeIntensity = Mathf.Lerp(start, a_intensity, time / a_time);
                time += Time.deltaTime;
                yield return null;
            }
            m_fadeIntensity = a_intensity;
        }
    }
}
