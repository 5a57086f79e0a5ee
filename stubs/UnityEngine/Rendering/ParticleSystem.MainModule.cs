// Stand-in for UnityEngine.ParticleSystem.MainModule (Unity engine): a view of a particle
// system's main settings; what is set through a copy of it is set on the system.
namespace UnityEngine
{
    public sealed partial class ParticleSystem
    {
        public struct MainModule
        {
            private readonly ParticleSystem m_system;

            internal MainModule(ParticleSystem a_system)
            {
                m_system = a_system;
            }

            public bool playOnAwake
            {
                get { return m_system.m_playOnAwake; }
                set { m_system.m_playOnAwake = value; }
            }

            public int maxParticles
            {
                get { return m_system.m_maxParticles; }
                set { m_system.m_maxParticles = value; }
            }

            public ParticleSystemSimulationSpace simulationSpace
            {
                get { return m_system.m_simulationSpace; }
                set { m_system.m_simulationSpace = value; }
            }

            public MinMaxCurve startLifetime
            {
                get { return m_system.m_startLifetime; }
                set { m_system.m_startLifetime = value; }
            }
        }
    }
}
