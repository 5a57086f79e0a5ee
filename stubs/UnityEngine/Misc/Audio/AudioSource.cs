// Stand-in for UnityEngine.AudioSource (Unity engine): a player of one clip that keeps its
// settings (volume, pitch, loop, spatial blend, mixer group) as set. Playback is kept on the audio
// clock (AudioSettings.dspTime): once played, the position advances at the pitch and the source
// stops by itself at the clip's end unless it loops. Nothing is mixed, so its output is silence.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private AudioClip m_clip;
        private float m_volume = 1f;
        private float m_pitch = 1f;
        private bool m_loop;
        private float m_spatialBlend;
        private UnityEngine.Audio.AudioMixerGroup m_outputAudioMixerGroup;

        private bool m_playing;
        // While stopped: the position. While playing: the position at m_anchorClock.
        private float m_position;
        private double m_anchorClock;

        public AudioClip clip
        {
            get { return m_clip; }
            set
            {
                // As in the engine, a new clip starts from its beginning.
                if (!ReferenceEquals(m_clip, value))
                {
                    m_playing = false;
                    m_position = 0f;
                }
                m_clip = value;
            }
        }

        public float volume
        {
            get { return m_volume; }
            set { m_volume = Clamp(value, 0f, 1f); }
        }

        public float pitch
        {
            get { return m_pitch; }
            set
            {
                Rebase();
                m_pitch = value;
            }
        }

        public bool loop
        {
            get { return m_loop; }
            set
            {
                Rebase();
                m_loop = value;
            }
        }

        public float spatialBlend
        {
            get { return m_spatialBlend; }
            set { m_spatialBlend = Clamp(value, 0f, 1f); }
        }

        public UnityEngine.Audio.AudioMixerGroup outputAudioMixerGroup
        {
            get { return m_outputAudioMixerGroup; }
            set { m_outputAudioMixerGroup = value; }
        }

        public bool isPlaying
        {
            get
            {
                EndIfFinished();
                return m_playing;
            }
        }

        /// <summary>
        /// The playback position in seconds.
        /// </summary>
        public float time
        {
            get
            {
                EndIfFinished();
                return m_playing ? PositionAt(AudioSettings.dspTime) : m_position;
            }
            set
            {
                float length = m_clip != null ? m_clip.length : 0f;
                m_position = Clamp(value, 0f, length);
                if (m_playing)
                {
                    m_anchorClock = System.Math.Max(AudioSettings.dspTime, m_anchorClock);
                }
            }
        }

        /// <summary>
        /// Plays the clip from the current position; nothing without a clip.
        /// </summary>
        public void Play()
        {
            PlayScheduled(AudioSettings.dspTime);
        }

        /// <summary>
        /// Plays the clip from the current position once the audio clock reaches the given time
        /// (at once if it has). The source counts as playing from the call on, as in the engine.
        /// </summary>
        public void PlayScheduled(double time)
        {
            if (m_clip == null)
            {
                return;
            }
            if (m_playing)
            {
                // Playing again restarts the clip.
                m_position = 0f;
            }
            m_playing = true;
            m_anchorClock = System.Math.Max(time, AudioSettings.dspTime);
        }

        public void Stop()
        {
            m_playing = false;
            m_position = 0f;
        }

        /// <summary>
        /// Fills the buffer with the last samples played on the channel: silence, as nothing is
        /// mixed.
        /// </summary>
        public void GetOutputData(float[] samples, int channel)
        {
            System.Array.Clear(samples, 0, samples.Length);
        }

        private float PositionAt(double a_clock)
        {
            double elapsed = System.Math.Max(0.0, a_clock - m_anchorClock) * m_pitch;
            double position = m_position + elapsed;
            float length = m_clip != null ? m_clip.length : 0f;
            if (m_loop && length > 0f)
            {
                position %= length;
            }
            return (float)position;
        }

        /// <summary>
        /// Ends playback that has run past the clip's end (not when looping).
        /// </summary>
        private void EndIfFinished()
        {
            if (!m_playing)
            {
                return;
            }
            float length = m_clip != null ? m_clip.length : 0f;
            if (m_clip == null || (!m_loop && PositionAt(AudioSettings.dspTime) >= length))
            {
                m_playing = false;
                m_position = 0f;
            }
        }

        /// <summary>
        /// Before the pitch or looping changes, the position so far is fixed so that only the
        /// time after the change runs at the new setting.
        /// </summary>
        private void Rebase()
        {
            EndIfFinished();
            if (!m_playing)
            {
                return;
            }
            double now = AudioSettings.dspTime;
            if (now > m_anchorClock)
            {
                m_position = PositionAt(now);
                m_anchorClock = now;
            }
        }

        private static float Clamp(float a_value, float a_min, float a_max)
        {
            return a_value < a_min ? a_min : (a_value > a_max ? a_max : a_value);
        }
    }
}
