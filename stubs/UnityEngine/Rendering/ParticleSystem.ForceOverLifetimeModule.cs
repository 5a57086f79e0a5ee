// Stand-in for UnityEngine.ParticleSystem.ForceOverLifetimeModule (Unity engine): a view of a
// particle system's force settings; what is set through a copy of it is set on the system.
namespace UnityEngine
{
    public sealed partial class ParticleSystem
    {
        public struct ForceOverLifetimeModule
        {
            private readonly ParticleSystem m_system;

            internal ForceOverLifetimeModule(ParticleSystem a_system)
            {
                m_system = a_system;
            }

            /// <summary>The space the force directions are given in.</summary>
            public ParticleSystemSimulationSpace space
            {
                get { return m_system.m_forceSpace; }
                set { m_system.m_forceSpace = value; }
            }

            public MinMaxCurve x
            {
                get { return m_system.m_forceX; }
                set { m_system.m_forceX = value; }
            }

            public MinMaxCurve z
            {
                get { return m_system.m_forceZ; }
                set { m_system.m_forceZ = value; }
            }
        }
    }
}
