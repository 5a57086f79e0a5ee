/*
 * A timed request to apply a mixer snapshot, which SoundManager applies on Add and drops once
 * Update returns false. The timer uses unscaled time, so it keeps running while the game is
 * paused. A duration of 0 or less keeps the effect active until it is removed explicitly.
 */
using UnityEngine;
using UnityEngine.Audio;

[System.Serializable]
public class SoundMixerSnapshotEffect
{
    private AudioMixerSnapshot m_snapshot;
    private float m_duration;

    private float m_fadeInDuration;
    private float m_fadeOutDuration;

    // Running data
    private float m_time = 0.0f;

    public SoundMixerSnapshotEffect(AudioMixerSnapshot a_snapshot, float a_duration, float a_fadeInDuration, float a_fadeOutDuration)
    {
        m_snapshot = a_snapshot;
        m_duration = a_duration;
        m_fadeInDuration = a_fadeInDuration;
        m_fadeOutDuration = a_fadeOutDuration;

        // The timer starts when the object is constructed, not when it is added to the manager.
        m_time = Time.unscaledTime;
    }

    public AudioMixerSnapshot Snapshot
    {
        get { return m_snapshot; }
    }

    public float Duration
    {
        get { return m_duration; }
    }

    public float FadeInDuration
    {
        get { return m_fadeInDuration; }
    }

    public float FadeOutDuration
    {
        get { return m_fadeOutDuration; }
    }

    public bool IsPlaying
    {
        get { return (SoundManager.Instance && SoundManager.Instance.Contains(this)); }
    }

    public bool Update()
    {
        if (m_duration > 0.0f)
        {
            float e = Time.unscaledTime - m_time;
            // The effect expires early enough for the fade-out to end at the full duration. For
            // example, with a duration of 5 s and a fade-out of 1 s, it is removed after 4 s and
            // the fade back ends at about 5 s.
            if (e > m_duration - m_fadeOutDuration)
            {
                return false;
            }
        }

        return true;
    }
}
