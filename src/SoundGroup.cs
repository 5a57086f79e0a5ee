/*
 * Plays a fixed set of AudioSources as one group of looping background sounds. Assigning a
 * SoundSet decides which sources are active and which clip each holds: combat music puts one clip
 * on each source as parallel layers, while any other set plays one selected clip on the first
 * source only. Each source's volume is its own weight times the group volume, and CrossFade moves
 * the weights between two sources over time in a coroutine. State captures and restores each
 * source's clip and playback position. Awake must run before SoundSet, Volume or SetVolume are
 * used, because it allocates the weight array they write to.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;

/// <summary>
/// A collection of looping background sounds.
/// </summary>
public class SoundGroup : MonoBehaviour
{
    /// <summary>
    /// Index 0 is the primary source: ClipLength, ClipRemaining, ClipName and HasClip read only it,
    /// and non-combat sets play only on it.
    /// </summary>
    [SerializeField] private AudioSource[] m_instances;

    /// <summary>
    /// Per-source weight, kept separately so that changing the group volume later does not lose a
    /// cross-fade or layer balance.
    /// </summary>
    private float[] m_instanceVolumes;

    private float m_volume;

    /// <summary>
    /// Captures clips and positions per source. The timeSamples array holds AudioSource.time, which
    /// is in seconds. The setter reads value arrays by source index, so they need at least as many
    /// entries as m_instances.
    /// </summary>
    public SoundGroupState State
    {
        get
        {
            SoundGroupState state = new SoundGroupState();
            state.clips = new AudioClip[m_instances.Length];
            state.timeSamples = new float[m_instances.Length];

            for (int i = 0; i < m_instances.Length; i++)
            {
                AudioSource source = m_instances[i];
                state.clips[i] = source.clip;
                state.timeSamples[i] = source.time;
            }

            return state;
        }

        set
        {
            for (int i = 0; i < m_instances.Length; i++)
            {
                AudioSource source = m_instances[i];
                source.clip = value.clips[i];
                source.time = value.timeSamples[i];
            }
        }
    }

    public SoundSet SoundSet
    {
        // The weights are only written to the array here, so sources keep their old
        // AudioSource.volume until Volume or SetVolume is next called.
        set
        {
            // Reset all instances to max volume.
            m_instanceVolumes[0] = 1.0f;
            for (int i = 1; i < m_instanceVolumes.Length; ++i)
            {
                m_instanceVolumes[i] = 0.0f;
            }

            
            if (value != null)
            {
                // Precondition: the set has no more clips than the group has sources. For example,
                // 3 clips and 4 sources activate sources 0 to 2, each restarted at time 0, and
                // deactivate source 3.
                if (value.IsCombatMusic)
                {
                    for (int i = 0; i < value.Clips.Length; ++i)
                    {
                        AudioSource source = m_instances[i];
                        source.gameObject.SetActive(true);
                        source.time = 0.0f;
                        source.clip = value.Clips[i];
                    }

                    for (int i = value.Clips.Length; i < m_instances.Length; ++i)
                    {
                        AudioSource source = m_instances[i];
                        source.gameObject.SetActive(false);
                    }
                }
                else
                {
                    // SelectClip advances the set's own selection state, such as its sequential
                    // index or random pool, on every assignment.
                    m_instances[0].clip = value.SelectClip();
                    m_instances[0].time = 0.0f;
                    m_instances[0].gameObject.SetActive(true);

                    for (int i = 1; i < m_instances.Length; ++i)
                    {
                        AudioSource source = m_instances[i];
                        source.gameObject.SetActive(false);
                    }
                }

            }
            else
            {
                // With no set, every source is deactivated, so Play and Stop then skip them all.
                for (int i = 0; i < m_instances.Length; ++i)
                {
                    AudioSource source = m_instances[i];
                    source.gameObject.SetActive(false);
                }
            }

        }
    }

    public AudioMixerGroup Group
    {
        set
        {
            foreach (AudioSource source in m_instances)
            {
                source.outputAudioMixerGroup = value;
            }
        }
    }

    public float ClipLength
    {
        get { return m_instances[0].clip.length; }
    }

    public float ClipRemaining
    {
        // For example, a 120 s clip at time 45 s leaves 75 s.
        get { return m_instances[0].clip.length - m_instances[0].time; }
    }

    public string ClipName
    {
        get { return (m_instances[0].clip != null) ? m_instances[0].clip.name : "no clip"; }
    }

    public bool HasClip
    {
        get { return m_instances[0].clip != null; }
    }

    public float Volume
    {
        set
        {
            m_volume = value;
            for (int i = 0; i < m_instances.Length; i++)
            {
                // For example, weight 0.5 and group volume 0.8 give a source volume of 0.4.
                m_instances[i].volume = m_instanceVolumes[i] * m_volume;
            }
        }
    }

    public bool Loop
    {
        set
        {
            for (int i = 0; i < m_instances.Length; i++)
            {
                m_instances[i].loop = value;
            }
        }
    }

    private void Awake()
    {
        // The new array starts at all zeros until a SoundSet is assigned or SetVolume is called.
        m_instanceVolumes = new float[m_instances.Length];
    }

    public void Play()
    {
        for (int i = 0; i < m_instances.Length; i++)
        {
            // Inactive sources are skipped, so only the sources chosen by the last SoundSet
            // assignment start.
            if (m_instances[i].gameObject.activeInHierarchy)
            {
                m_instances[i].Play();
            }
        }
    }

    public void Stop()
    {
        for (int i = 0; i < m_instances.Length; i++)
        {
            if (m_instances[i].gameObject.activeInHierarchy)
            {
                m_instances[i].Stop();
            }
        }
    }

    public void Clear()
    {
        for (int i = 0; i < m_instances.Length; i++)
        {
            m_instances[i].clip = null;
        }
    }

    public void SetVolume(int a_index, float a_volume)
    {
        m_instanceVolumes[a_index] = a_volume;
        // Stores the weight so later Volume changes keep it; a_index must be a valid index into
        // m_instances.
        m_instances[a_index].volume = m_volume * a_volume;
    }

    private IEnumerator DoCrossFade(int a_fromIndex, int a_toIndex, float a_time)
    {
        float timeRemaining;
        float deltaTime;
        float progress;

        // Every other source is muted first, so only the two named sources are audible during the
        // fade.
        for (int i = 0; i < m_instances.Length; ++i)
        {
            SetVolume(i, 0.0f);
        }

        SetVolume(a_fromIndex, 1.0f);
        timeRemaining = a_time;

        while (timeRemaining > 0.0f)
        {
            // Time.deltaTime is 0 while the time scale is 0, so a fixed 1/30 s step keeps the fade
            // moving when the game is paused.
            deltaTime = (Time.deltaTime > 0.0f) ? Time.deltaTime : (1.0f / 30.0f);
            timeRemaining = Mathf.Max(0.0f, timeRemaining - deltaTime);
            // Progress runs from 1 down to 0. For example, with a_time 2 and 0.5 s elapsed, 1.5 s
            // remain, so the from source is at 0.75 and the to source at 0.25. When a_time is 0 or
            // less the loop is skipped, so there is no division.
            progress = timeRemaining / a_time;
            SetVolume(a_fromIndex, progress);
            SetVolume(a_toIndex, 1.0f-progress);
            yield return null;
        }

        // Sets the exact end weights, because the last frame may stop short of them.
        SetVolume(a_fromIndex, 0.0f);
        SetVolume(a_toIndex, 1.0f);
    }

    public void CrossFade(int a_fromIndex, int a_toIndex, float a_time)
    {
        // Cancels a fade already running so two coroutines do not write the same weights.
        StopAllCoroutines();
        StartCoroutine(DoCrossFade(a_fromIndex, a_toIndex, a_time));
    }

    /// <summary>
    /// Plain holder filled by the State getter, with arrays indexed like m_instances.
    /// </summary>
    public class SoundGroupState
    {
        public AudioClip[] clips;
        public float[] timeSamples;
    }
}
