// Stand-in for UnityEngine.ParticleSystem.EmissionModule (Unity engine): a view of a particle
// system's emission settings; what is set through a copy of it is set on the system.
namespace UnityEngine
{
    public sealed partial class ParticleSystem
    {
        public struct EmissionModule
        {
            private readonly ParticleSystem m_system;

            internal EmissionModule(ParticleSystem a_system)
            {
                m_system = a_system;
            }

            /// <summary>Particles emitted per second.</summary>
            public MinMaxCurve rateOverTime
            {
                get { return m_system.m_rateOverTime; }
                set { m_system.m_rateOverTime = value; }
            }
        }
    }
}
