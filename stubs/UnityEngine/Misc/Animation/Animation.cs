// Stand-in for UnityEngine.Animation (Unity engine): the legacy animation component. Play starts
// its clip from its start; in each frame's animation update the clip advances by deltaTime and
// sends the events whose time it passes (the functionName message, with the event, to the
// behaviours on the object), as an Animator's state does. It is playing until the clip's length
// has passed, or until Stop.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        private AnimationClip m_clip;
        private bool m_playing;
        private bool m_updated;
        private float m_time;

        public AnimationClip clip
        {
            get { return m_clip; }
            set { m_clip = value; }
        }

        public bool isPlaying
        {
            get { return m_playing && m_clip != null && (!m_updated || m_time < m_clip.length); }
        }

        /// <summary>
        /// Plays the clip from its start; false when there is no clip.
        /// </summary>
        public bool Play()
        {
            if (m_clip == null)
            {
                return false;
            }
            m_playing = true;
            m_updated = false;
            m_time = 0f;
            return true;
        }

        public void Stop()
        {
            m_playing = false;
        }

        /// <summary>The animation update of one frame: the clip advances and sends the events it passes.</summary>
        internal void UpdateAnimation(float a_deltaTime)
        {
            if (!isPlaying)
            {
                return;
            }
            float from = m_time;
            bool first = !m_updated;
            m_updated = true;
            m_time = Mathf.Min(from + a_deltaTime, m_clip.length);
            m_clip.SendEvents(gameObject, from, m_time, first);
        }
    }
}
