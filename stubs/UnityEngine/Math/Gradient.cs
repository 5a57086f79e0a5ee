// Stand-in for UnityEngine.Gradient (Unity engine): colour keys and alpha keys over time 0..1;
// Evaluate blends the colour keys and, apart, the alpha keys linearly, holding the first/last key
// outside them. A new gradient is opaque white throughout, as the engine's is.
using System;

namespace UnityEngine
{
    public class Gradient
    {
        private GradientColorKey[] m_ColorKeys =
        {
            new GradientColorKey(Color.white, 0f),
            new GradientColorKey(Color.white, 1f),
        };

        private GradientAlphaKey[] m_AlphaKeys =
        {
            new GradientAlphaKey(1f, 0f),
            new GradientAlphaKey(1f, 1f),
        };

        /// <summary>
        /// Nothing here sets the keys, so this always gives opaque white; Unity's gradient takes
        /// new keys through SetKeys.
        /// </summary>
        public Color Evaluate(float time)
        {
            Color result = Color.white;
            int count = m_ColorKeys.Length;
            if (count > 0)
            {
                if (time <= m_ColorKeys[0].time)
                {
                    result = m_ColorKeys[0].color;
                }
                else if (time >= m_ColorKeys[count - 1].time)
                {
                    result = m_ColorKeys[count - 1].color;
                }
                else
                {
                    int next = 1;
                    while (m_ColorKeys[next].time < time)
                    {
                        next++;
                    }
                    GradientColorKey k0 = m_ColorKeys[next - 1];
                    GradientColorKey k1 = m_ColorKeys[next];
                    float span = k1.time - k0.time;
                    result = span > 0f ? Color.Lerp(k0.color, k1.color, (time - k0.time) / span) : k1.color;
                }
            }

            float alpha = 1f;
            count = m_AlphaKeys.Length;
            if (count > 0)
            {
                if (time <= m_AlphaKeys[0].time)
                {
                    alpha = m_AlphaKeys[0].alpha;
                }
                else if (time >= m_AlphaKeys[count - 1].time)
                {
                    alpha = m_AlphaKeys[count - 1].alpha;
                }
                else
                {
                    int next = 1;
                    while (m_AlphaKeys[next].time < time)
                    {
                        next++;
                    }
                    GradientAlphaKey k0 = m_AlphaKeys[next - 1];
                    GradientAlphaKey k1 = m_AlphaKeys[next];
                    float span = k1.time - k0.time;
                    alpha = span > 0f ? Mathf.Lerp(k0.alpha, k1.alpha, (time - k0.time) / span) : k1.alpha;
                }
            }

            result.a = alpha;
            return result;
        }
    }
}
