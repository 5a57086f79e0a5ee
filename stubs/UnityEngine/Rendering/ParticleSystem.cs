// Stand-in for UnityEngine.ParticleSystem (Unity engine): a particle system that keeps its module
// settings (main, emission, force over lifetime) and whether it is playing, as Play and Stop set
// it. No particle is simulated or drawn: particleCount is worked out from the emission rate, the
// start lifetime and the play/stop times, as if the current rate and lifetime had held.
namespace UnityEngine
{
    public sealed partial class ParticleSystem : Component
    {
        // Main module.
        private bool m_playOnAwake = true;
        private int m_maxParticles = 1000;
        private ParticleSystemSimulationSpace m_simulationSpace = ParticleSystemSimulationSpace.Local;
        private MinMaxCurve m_startLifetime = 5f;

        // Emission module.
        private MinMaxCurve m_rateOverTime = 10f;

        // Force over lifetime module.
        private ParticleSystemSimulationSpace m_forceSpace = ParticleSystemSimulationSpace.Local;
        private MinMaxCurve m_forceX;
        private MinMaxCurve m_forceZ;

        // Playback.
        private bool m_hasPlayed;
        private bool m_playing;
        private float m_playTime;
        private float m_stopTime;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public ForceOverLifetimeModule forceOverLifetime
        {
            get { return new ForceOverLifetimeModule(this); }
        }

        /// <summary>
        /// The particles alive now: those emitted at the emission rate since the system started
        /// playing (until it stopped) that are younger than the start lifetime, at most
        /// maxParticles.
        /// </summary>
        public int particleCount
        {
            get
            {
                if (!m_hasPlayed)
                {
                    return 0;
                }

                float now = Time.time;
                float emitEnd = m_playing ? now : m_stopTime;
                float emitStart = System.Math.Max(m_playTime, now - m_startLifetime.constant);
                float aliveWindow = emitEnd - emitStart;
                if (aliveWindow <= 0f)
                {
                    return 0;
                }
                return System.Math.Min(m_maxParticles, (int)(m_rateOverTime.constant * aliveWindow));
            }
        }

        /// <summary>Starts emitting (this system, and the ones below it when asked); a playing system goes on.</summary>
        public void Play(bool a_withChildren)
        {
            foreach (ParticleSystem system in Systems(a_withChildren))
            {
                if (!system.m_playing)
                {
                    system.m_playing = true;
                    system.m_hasPlayed = true;
                    system.m_playTime = Time.time;
                }
            }
        }

        /// <summary>Stops emitting (this system, and the ones below it when asked); emitted particles live on.</summary>
        public void Stop(bool a_withChildren)
        {
            foreach (ParticleSystem system in Systems(a_withChildren))
            {
                if (system.m_playing)
                {
                    system.m_playing = false;
                    system.m_stopTime = Time.time;
                }
            }
        }

        private ParticleSystem[] Systems(bool a_withChildren)
        {
            return a_withChildren ? GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[] { this };
        }
    }
}
