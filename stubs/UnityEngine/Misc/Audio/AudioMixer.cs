// Stand-in for UnityEngine.Audio.AudioMixer (Unity engine): a mixer asset with exposed parameters
// and snapshots. Parameter values are kept as set (a parameter never set reads as not found).
// Snapshots are the asset's data: with no asset files, each name the game looks up stands for one
// snapshot of this mixer, the same object on every lookup. The mixer records which snapshot was
// last transitioned to.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_parameters = new Dictionary<string, float>();
        private readonly Dictionary<string, AudioMixerSnapshot> m_snapshots = new Dictionary<string, AudioMixerSnapshot>();
        private AudioMixerSnapshot m_currentSnapshot;

        public bool SetFloat(string name, float value)
        {
            m_parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return m_parameters.TryGetValue(name, out value);
        }

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            AudioMixerSnapshot snapshot;
            if (!m_snapshots.TryGetValue(name, out snapshot))
            {
                snapshot = new AudioMixerSnapshot(this);
                snapshot.name = name;
                m_snapshots.Add(name, snapshot);
            }
            return snapshot;
        }

        internal void SetCurrentSnapshot(AudioMixerSnapshot a_snapshot)
        {
            m_currentSnapshot = a_snapshot;
        }
    }
}
