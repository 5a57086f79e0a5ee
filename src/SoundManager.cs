/*
 * Global sound manager that registers itself as a static instance in Awake and persists across
 * scene loads. It keeps an ordered list of mixer snapshot effects: adding one transitions the
 * mixer to its snapshot, Update polls each effect and removes the expired ones, and removing the
 * newest effect falls back to the one before it or to the default snapshot. Pause switches between
 * the paused and active snapshots and pauses or unpauses the SFX and Voice channels. It also
 * records playing AudioSources and their positions, then restarts them after an audio
 * configuration change that did not switch device. Disabling the component mutes the listener, and
 * enabling it restores the saved volume.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fentera.Cameras;

/// <summary>
/// Main sound manager.
/// </summary>
public class SoundManager : MonoBehaviour, IGlobalSingleton
{
    [SerializeField] private AudioMixer m_mixer;
    /// <summary>
    /// Entries may be null; lookups and Init skip them.
    /// </summary>
    [SerializeField] private SoundChannel[] m_channels;

    [SerializeField] private string m_defaultMixerSnapshot = "Default";
    [SerializeField] private string m_pausedMixerSnapshot = "Paused";

    private static SoundManager m_instance;
    
    /// <summary>
    /// The last entry is the effect whose snapshot was most recently applied; it acts as the top of
    /// a stack.
    /// </summary>
    private List<SoundMixerSnapshotEffect> m_mixerSnapshotEffects = new List<SoundMixerSnapshotEffect>();
    private float m_listenerVolume;
    /// <summary>
    /// Null until StoreAudioState runs, and set back to null once playback has been restored.
    /// </summary>
    private Dictionary<AudioSource, float> m_audioState;

    public static SoundManager Instance
    {
        get { return m_instance; }
    }

    public AudioMixer Mixer
    {
        get { return m_mixer; }
    }

    private AudioMixerSnapshot DefaultMixerSnapshot
    {
        // Looked up by name from the mixer on every access.
        get { return m_mixer.FindSnapshot(m_defaultMixerSnapshot); }
    }

    private AudioMixerSnapshot PausedMixerSnapshot
    {
        get { return m_mixer.FindSnapshot(m_pausedMixerSnapshot); }
    }

    private void Awake()
    {
        m_instance = this;        
        m_listenerVolume = AudioListener.volume;

        foreach (SoundChannel channel in m_channels)
        {
            if (channel != null)
            {
                channel.Init();
            }
        }

        // Starting with Pause(false) unpauses the channels and applies the default snapshot at
        // once. DoPause uses the SFX and Voice channels directly, so m_channels must contain both.
        Pause(false);
    }

    private void OnDestroy()
    {
        m_instance = null;
    }

    private void Start()
    {
        DontDestroyOnLoad(this);
        // Subscribing to the static audio event lets playback be restored after the audio device
        // is reset.
        AudioSettings.OnAudioConfigurationChanged += OnAudioConfigurationChanged;
    }

    private void OnEnable()
    {
        AudioListener.volume = m_listenerVolume;
    }

    private void OnDisable()
    {
        m_listenerVolume = AudioListener.volume;
        // Saves the current listener volume before muting so that OnEnable can put it back.
        AudioListener.volume = 0.0f;
    }

    private void Update()
    {
        // Iterates backwards so an effect removed during the loop does not cause the next one to
        // be skipped.
        for (int i = m_mixerSnapshotEffects.Count - 1; i >= 0; i--)
        {
            SoundMixerSnapshotEffect mixerSnapshot = m_mixerSnapshotEffects[i];
            
            if (!mixerSnapshot.Update())
            {
                Remove(mixerSnapshot);
            }
        }
    }

    /// <summary>
    /// Returns the first channel of that type, or null if there is none.
    /// </summary>
    public SoundChannel GetChannelByType(SoundChannel.Type a_channelType)
    {
        for (int i = 0; i < m_channels.Length; i++)
        {
            SoundChannel channel = m_channels[i];

            if (channel != null && channel.ChannelType == a_channelType)
            {
                return channel;
            }
        }

        return null;
    }

    public bool Contains(SoundMixerSnapshotEffect a_mixerSnapshotEffect)
    {
        return m_mixerSnapshotEffects.Contains(a_mixerSnapshotEffect);
    }

    public void Add(SoundMixerSnapshotEffect a_mixerSnapshotEffect)
    {
        m_mixerSnapshotEffects.Add(a_mixerSnapshotEffect);
        // The new effect becomes the last entry and its snapshot is applied at once, using its
        // fade-in duration.
        TransitionMixerSnapshot(a_mixerSnapshotEffect.Snapshot, a_mixerSnapshotEffect.FadeInDuration);
    }

    public void Remove(SoundMixerSnapshotEffect a_mixerSnapshot)
    {
        // Checked before removal. Removing an older effect leaves the current snapshot as it is,
        // while removing the newest one fades to the effect below it, or to the default snapshot,
        // over the removed effect's fade-out time. List.Remove drops only the first matching
        // entry.
        bool isLast = (m_mixerSnapshotEffects.LastOrDefault() == a_mixerSnapshot);

        m_mixerSnapshotEffects.Remove(a_mixerSnapshot);
        
        if (isLast)
        {
            TransitionMixerSnapshot(a_mixerSnapshot.FadeOutDuration);
        }
    }

    public void Pause(bool a_pause)
    {
        StopAllCoroutines();
        StartCoroutine(DoPause(a_pause));
    }

    private IEnumerator DoPause(bool a_pause)
    {
        SoundChannel sfxChannel = GetChannelByType(SoundChannel.Type.SFX);
        SoundChannel voiceChannel = GetChannelByType(SoundChannel.Type.Voice);

        // Unpause by default.
        if (!a_pause)
        {
            sfxChannel.Paused = false;
            voiceChannel.Paused = false;
        }

        if (a_pause)
        {
            // Both transitions use a duration of 0, so the mixer switches immediately.
            TransitionMixerSnapshot(PausedMixerSnapshot, 0.0f);
        }
        else
        {
            TransitionMixerSnapshot(0.0f);
        }

        float pauseTimeAlt = Time.realtimeSinceStartup; // use this since the timeScale is changing.

        while (Time.realtimeSinceStartup - pauseTimeAlt < 0.0f)
           yield return null;

        if (a_pause)
        {
            // pause all audio after the mixer completely transitions.
            sfxChannel.Paused = true;
            // Channels are paused only after the snapshot switch, so the paused snapshot is
            // applied before their audio stops.
            voiceChannel.Paused = true;
        }
    }

    private void TransitionMixerSnapshot(float a_transitionDuration)
    {
        SoundMixerSnapshotEffect lastMixerSnapshot = m_mixerSnapshotEffects.LastOrDefault();
        // With no active effects, the mixer falls back to the default snapshot.
        AudioMixerSnapshot snapshot = (lastMixerSnapshot != null) ? lastMixerSnapshot.Snapshot : DefaultMixerSnapshot;

        TransitionMixerSnapshot(snapshot, a_transitionDuration);
    }

    private void TransitionMixerSnapshot(AudioMixerSnapshot a_snapshot, float a_transitionDuration)
    {
        a_snapshot.TransitionTo(a_transitionDuration);
    }

    // Reset the sound system without pausing the game to deal with music jitters and stutters in mobile
    // https://forum.unity.com/threads/android-suspend-resume-mute-global-audiolistener-during-suspension.873508/

    public void StoreAudioState()
    {
        // Each call replaces any earlier record, and it stores only sources that are playing at
        // that moment.
        m_audioState = new Dictionary<AudioSource, float>();

        AudioSource[] audioSources = GameObject.FindObjectsOfType<AudioSource>();

        foreach (AudioSource source in audioSources)
        {
            if (source.isPlaying)
            {
                m_audioState.Add(source, source.time);
            }
        }
    }

    private void OnAudioConfigurationChanged(bool a_devicewaschanged)
    {
        // When the device changed, the stored state is kept and nothing restarts; it stays until a
        // later event that is not a device change.
        bool restorePlayback = !a_devicewaschanged; // if device was changed, allow resume to stay muted and halt playback

        if (restorePlayback && m_audioState != null) // no OnAudioConfigChanged before OnApplicationFocus so we need to check for null.
        {
            foreach (KeyValuePair<AudioSource, float> kvp in m_audioState)
            {
                AudioSource a_audioSource = kvp.Key;

                // Unity's boolean check skips sources destroyed since their state was stored.
                if (a_audioSource)
                {
                    a_audioSource.time = kvp.Value; // set time before play becuase Unity is kinda bugged unless you do this
                    a_audioSource.Play();
                }
            }

            m_audioState = null;
        }
    }

    public bool HasInstance
    {
        get { return (Instance != null); }
    }
}
