// Stand-in for UnityEngine.Keyframe (Unity engine): one key of an AnimationCurve: time, value and the
// slopes on either side (an infinite slope makes the segment hold its start value).
namespace UnityEngine
{
    public struct Keyframe
    {
        private float m_Time;
        private float m_Value;
        private float m_InTangent;
        private float m_OutTangent;
        private int m_TangentMode;

        /// <summary>A key with flat tangents.</summary>
        public Keyframe(float time, float value)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = 0f;
            m_OutTangent = 0f;
            m_TangentMode = 0;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
            m_TangentMode = 0;
        }

        public float time { get { return m_Time; } }
        public float value { get { return m_Value; } }
        public float inTangent { get { return m_InTangent; } }
        public float outTangent { get { return m_OutTangent; } }
        /// <summary>The editor's tangent setting; keys made in code have 0.</summary>
        public int tangentMode { get { return m_TangentMode; } }

        internal Keyframe WithTime(float a_time)
        {
            Keyframe key = this;
            key.m_Time = a_time;
            return key;
        }
    }
}
