// Stand-in for UnityEngine.AnimationCurve (Unity engine): keys kept in time order; Evaluate does cubic
// Hermite interpolation between neighbouring keys with their out/in tangents, holds the first/last
// value outside the keys, and holds the start value of a segment with an infinite tangent.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationCurve
    {
        private readonly List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            if (keys != null)
            {
                m_Keys.AddRange(keys);
            }
            Sort();
        }

        /// <summary>A copy of the keys in time order.</summary>
        public Keyframe[] keys
        {
            get { return m_Keys.ToArray(); }
        }

        /// <summary>Ease in and out (flat tangents) from valueStart at timeStart to valueEnd at timeEnd.</summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        /// <summary>A straight line from valueStart at timeStart to valueEnd at timeEnd.</summary>
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(new Keyframe(timeStart, valueStart, tangent, tangent), new Keyframe(timeEnd, valueEnd, tangent, tangent));
        }

        /// <summary>
        /// Replaces the key at index with key and puts it back in time order; returns its new index.
        /// If another key already sits at key's time, the old key's time is kept.
        /// </summary>
        public int MoveKey(int index, Keyframe key)
        {
            if (index < 0 || index >= m_Keys.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            for (int i = 0; i < m_Keys.Count; i++)
            {
                if (i != index && m_Keys[i].time == key.time)
                {
                    key = key.WithTime(m_Keys[index].time);
                    break;
                }
            }
            m_Keys.RemoveAt(index);
            int insert = 0;
            while (insert < m_Keys.Count && m_Keys[insert].time <= key.time)
            {
                insert++;
            }
            m_Keys.Insert(insert, key);
            return insert;
        }

        public float Evaluate(float time)
        {
            int count = m_Keys.Count;
            if (count == 0)
            {
                return 0f;
            }
            if (count == 1 || time <= m_Keys[0].time)
            {
                return m_Keys[0].value;
            }
            if (time >= m_Keys[count - 1].time)
            {
                return m_Keys[count - 1].value;
            }

            int next = 1;
            while (m_Keys[next].time < time)
            {
                next++;
            }
            Keyframe k0 = m_Keys[next - 1];
            Keyframe k1 = m_Keys[next];

            float dt = k1.time - k0.time;
            if (dt <= 0f)
            {
                return k1.value;
            }
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }

            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }

        private void Sort()
        {
            // Stable: keys at equal times keep their given order.
            List<Keyframe> sorted = new List<Keyframe>(m_Keys);
            m_Keys.Clear();
            foreach (Keyframe key in sorted)
            {
                int insert = m_Keys.Count;
                while (insert > 0 && m_Keys[insert - 1].time > key.time)
                {
                    insert--;
                }
                m_Keys.Insert(insert, key);
            }
        }
    }
}
