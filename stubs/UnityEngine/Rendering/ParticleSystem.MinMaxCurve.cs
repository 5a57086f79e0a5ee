// Stand-in for UnityEngine.ParticleSystem.MinMaxCurve (Unity engine): a value given as a
// constant or as two constants to pick between. As in the engine, constant and constantMax are
// the same value, and a float converts to a constant.
namespace UnityEngine
{
    public sealed partial class ParticleSystem
    {
        public struct MinMaxCurve
        {
            private float m_constantMin;
            private float m_constantMax;

            public float constant
            {
                get { return m_constantMax; }
                set { m_constantMax = value; }
            }

            public float constantMin
            {
                get { return m_constantMin; }
                set { m_constantMin = value; }
            }

            public float constantMax
            {
                get { return m_constantMax; }
                set { m_constantMax = value; }
            }

            public static implicit operator MinMaxCurve(float a_constant)
            {
                MinMaxCurve curve = new MinMaxCurve();
                curve.m_constantMax = a_constant;
                return curve;
            }
        }
    }
}
