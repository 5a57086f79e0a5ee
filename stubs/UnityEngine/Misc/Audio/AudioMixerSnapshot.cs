// Stand-in for UnityEngine.Audio.AudioMixerSnapshot (Unity engine): a stored state of a mixer.
// TransitionTo makes it its mixer's current snapshot; nothing is mixed, so the fade time changes
// nothing that can be read.
namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        private readonly AudioMixer m_audioMixer;

        internal AudioMixerSnapshot(AudioMixer a_audioMixer)
        {
            m_audioMixer = a_audioMixer;
        }

        public void TransitionTo(float timeToReach)
        {
            m_audioMixer.SetCurrentSnapshot(this);
        }
    }
}
