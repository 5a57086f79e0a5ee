/*
 * Plays the AudioSource's clip, or one drawn from the sound set, with pitch and volume randomized
 * as multiples of the values the source had when enabled. A coroutine started on enable plays the
 * clip either at once or after a random delay, then optionally fades it in and out. With retrigger
 * set, it waits out the clip and repeats; otherwise it ends after one play. Disabling writes the
 * captured volume and pitch back to the source and stops the coroutine.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Controls playback of a sound effect at random intervals.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AmbientController : MonoBehaviour
{
    /// <summary>
    /// Optional; when null, or when it yields no clip, the clip already on the source is played.
    /// </summary>
    [SerializeField]
    private SoundSet m_soundSet;

    [SerializeField]
    private float m_volumeScalarMin = 1.0f;

    [SerializeField]
    private float m_volumeScalarMax = 1.0f;

    [SerializeField]
    private float m_pitchScalarMin = 1.0f;

    [SerializeField]
    private float m_pitchScalarMax = 1.0f;

    /// <summary>
    /// The sound plays at once when both delay bounds are zero; otherwise a delay is drawn from
    /// this range on every pass.
    /// </summary>
    [SerializeField]
    private float m_delayMin;

    [SerializeField]
    private float m_delayMax;

    [SerializeField]
    private float m_fadeInDuration;

    [SerializeField]
    private float m_fadeOutDuration;

    [SerializeField]
    private bool m_retrigger;

    /// <summary>
    /// Filled in Awake; RequireComponent ensures an AudioSource exists on this object.
    /// </summary>
    private AudioSource m_audioSource;

    private Coroutine m_fadeIn;

    /// <summary>
    /// Baseline that the random scalars multiply, e.g. a reference of 0.5 and a scalar of 1.2 give
    /// a volume of 0.6.
    /// </summary>
    private float m_referenceVolume = 1.0f;

    private float m_referencePitch = 1.0f;

    /// <summary>
    /// Randomized pitch value, in the range [PitchScalarMin, PitchScalarMax]
    /// </summary>
    public float PitchRandom
    {
        // Equal bounds, such as the default 1 and 1, always give exactly that value.
        get { return Random.Range(m_pitchScalarMin, m_pitchScalarMax); }
    }

    /// <summary>
    /// Randomized volume value, in the range [VolumeScalarMin, VolumeScalarMax]
    /// </summary>
    public float VolumeRandom
    {
        get { return Random.Range(m_volumeScalarMin, m_volumeScalarMax); }
    }

    /// <summary>
    /// Set of sounds that this ambient controller can play
    /// </summary>
    public SoundSet SoundSet
    {
        get { return m_soundSet; }
    }

    private void Awake()
    {
        m_audioSource = GetComponent<AudioSource>();
    }

    private void OnEnable()
    {
        // Read on every enable, after OnDisable has put the previous baseline back, so random
        // values never stack from one enable to the next.
        m_referenceVolume = m_audioSource.volume;
        m_referencePitch = m_audioSource.pitch;

        StartCoroutine(Play());
    }

    private void OnDisable()
    {
        m_audioSource.volume = m_referenceVolume;
        m_audioSource.pitch = m_referencePitch;

        StopAllCoroutines();
    }

    private IEnumerator Play()
    {
        // If no clip is assigned and the sound set supplies none, fade and retrigger timing assume
        // a length of 1 second.
        float clipDuration = m_audioSource.clip != null ? m_audioSource.clip.length : 1.0f;
        do
        {
            // Override the clip with one from the sound set, if we have one
            if (m_soundSet != null)
            {
                // A null selection keeps the previous clip and its duration.
                AudioClip clip = m_soundSet.SelectClip();
                if (clip != null)
                {
                    clipDuration = clip.length;
                    m_audioSource.clip = clip;
                }
            }

            // Randomize pitch/volume
            float pitch = PitchRandom * m_referencePitch;
            float volume = VolumeRandom * m_referenceVolume;

            m_audioSource.pitch = pitch;
            // Starts silent when a fade-in follows, so the ramp begins from zero.
            m_audioSource.volume = (m_fadeInDuration > 0) ? 0.0f : volume;

            // Play after delay
            if (m_delayMin > 0 || m_delayMax > 0)
            {
                float delay = UnityEngine.Random.Range(m_delayMin, m_delayMax);
                // Scheduling on the DSP clock and then waiting the same delay in game time lines
                // the fades up with the moment the sound starts.
                m_audioSource.PlayScheduled(AudioSettings.dspTime + delay);

                yield return new WaitForSeconds(delay);
            }
            else
            {
                m_audioSource.Play();
            }

            // Fade in
            if (m_fadeInDuration > 0)
            {
                // The fade cannot outlast the clip's playback time, which is its length divided by
                // pitch: a 4 s clip at pitch 2 plays for 2 s, so a 3 s fade is cut to 2 s.
                float timeRemaining = Mathf.Min(m_fadeInDuration, clipDuration / pitch);
                float fadeInMultiplier = 1.0f / timeRemaining;

                while (timeRemaining > 0)
                {
                    // Volume rises linearly as the remaining time shrinks; at the halfway point it
                    // is 0.5 times the chosen volume.
                    m_audioSource.volume = (1.0f - (timeRemaining * fadeInMultiplier)) * volume;

                    timeRemaining -= Time.deltaTime;

                    yield return null;
                }
            }

            // Fade out
            if (m_fadeOutDuration > 0 && !m_audioSource.loop)
            {
                // Real seconds left from the current playhead. Example: a 10 s clip at time 3 with
                // pitch 1 leaves 7 s, so with a 2 s fade-out the coroutine waits 5 s before
                // fading.
                float timeUntilFadeOut = (clipDuration - m_audioSource.time) / pitch;
                float fadeOutDuration = m_fadeOutDuration;
                float waitTime = timeUntilFadeOut - fadeOutDuration;

                if (waitTime > 0)
                {
                    yield return new WaitForSeconds(waitTime);
                }
                else
                {
                    // When less time is left than the fade-out, the fade is shortened to end with
                    // the clip.
                    fadeOutDuration = timeUntilFadeOut;
                }

                float fadeOutMultiplier = 1.0f / fadeOutDuration;

                while (fadeOutDuration >= 0)
                {
                    m_audioSource.volume = fadeOutDuration * fadeOutMultiplier * volume;

                    fadeOutDuration -= Time.deltaTime;

                    yield return null;
                }

                // Clears any volume left over from the last frame of the ramp.
                m_audioSource.volume = 0;
            }

            // Break out of loop if the effect should not be re-triggered.
            if (m_retrigger)
            {
                // Waits for the rest of the clip before the next pass picks a new clip, pitch,
                // volume and delay.
                float timeUntilEnd = (clipDuration - m_audioSource.time) / pitch;
                if (timeUntilEnd > 0)
                {
                    yield return new WaitForSeconds(timeUntilEnd);
                }
            }
            else
            {
                // Without retrigger, the sound plays once per enable.
                break;
            }
        } while (true);
    }
}
