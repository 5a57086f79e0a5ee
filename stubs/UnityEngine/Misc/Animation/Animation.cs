// Stand-in for UnityEngine.Animation (Unity engine): the legacy animation component. Play starts
// its clip at the current game time; it is playing until the clip's length has passed, or until
// Stop.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        private AnimationClip m_clip;
        private bool m_playing;
        private float m_startTime;

        public AnimationClip clip
        {
            get { return m_clip; }
            set { m_clip = value; }
        }

        public bool isPlaying
        {
            get { return m_playing && m_clip != null && Time.time - m_startTime < m_clip.length; }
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
            m_startTime = Time.time;
            return true;
        }

        public void Stop()
        {
            m_playing = false;
        }
    }
}
