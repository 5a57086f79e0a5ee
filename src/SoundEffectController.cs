/*
 * Plays a clip on the attached AudioSource as an effect. On enable it records the source's volume
 * and pitch, picks a clip from the SoundSet, randomises the volume and pitch scalars and schedules
 * Play after a random delay. Play starts the source and either fades the volume in or sets it to
 * full. Assigning emit stops the sound, with a fade-out if a duration is set. Disabling restores
 * the recorded volume and pitch and clears state, while PreSimulate scrubs the source to a given
 * time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundEffectController : EffectController
{
	[SerializeField]
	private float m_volumeScalarMin = 1.0f;
	[SerializeField]
	private float m_volumeScalarMax = 1.0f;
	[SerializeField]
	private float m_pitchScalarMin = 1.0f;
	[SerializeField]
	private float m_pitchScalarMax = 1.0f;

	[SerializeField]
	private SoundSet m_soundSet;
	[SerializeField]
	private float m_delayMin;
	[SerializeField]
	private float m_delayMax;

	[SerializeField]
	private float m_fadeInDuration;
	[SerializeField]
	private float m_fadeOutDuration;

	private AudioSource m_audioSource;

	private float m_volume;
	private float m_volumeScalar;
	private float m_pitch = 1.0f;

	/// <summary>
	/// IsDone waits on this flag. It is set when Play runs, when emit is assigned, or when no clip
	/// is found.
	/// </summary>
	private bool m_hasPlayed;
	private Coroutine m_fadeInCoroutine;

	private float m_referenceVolume;
	private float m_referencePitch;
	/// <summary>
	/// Reference volume and pitch are captured once per enable and restored on disable. Scalars
	/// therefore multiply the source's own settings rather than compounding across enables.
	/// </summary>
	private bool m_cachedValues;

	public AudioSource AudioSource
	{
		get
		{
			if (ReferenceEquals( m_audioSource, null ) )
			{
				m_audioSource = GetComponent<AudioSource>();
			}
			return m_audioSource;
		}
	}

	/// <summary>
	/// Only a setter exists and the value is ignored. Any assignment cancels the pending Play and
	/// any fade-in, then stops the sound.
	/// </summary>
	public bool emit
	{
		set
		{
			CancelInvoke();
			m_hasPlayed = true;

			if (!ReferenceEquals( m_fadeInCoroutine, null ) )
			{
				StopCoroutine( m_fadeInCoroutine );
				m_fadeInCoroutine = null;
			}

			if( m_fadeOutDuration > 0 )
			{

				StartCoroutine( FadeOut() );
			}
			else
			{
				Stop();
			}
		}
	}

	public override bool IsDone
	{
		get
		{
			// Reads m_audioSource directly, so it relies on OnEnable or the AudioSource getter
			// having filled that field.
			return m_hasPlayed && !m_audioSource.isPlaying && base.IsDone;
		}
	}

	public float Volume
	{
		set
		{
			m_volume = value;
			if( !m_cachedValues )
			{
				CacheValues();
			}
			// Example: a source volume of 0.8, fade progress 0.5 and scalar 0.9 give 0.8 × 0.5 ×
			// 0.9 = 0.36.
			AudioSource.volume = m_referenceVolume * m_volume * m_volumeScalar;
		}
	}

	float Pitch
	{
		set
		{
			m_pitch = value;
			if (!m_cachedValues)
			{
				CacheValues();
			}
			AudioSource.pitch = m_referencePitch  * m_pitch;
		}
	}

	public SoundSet SoundSet
	{
		get{ return m_soundSet; }
		set{ m_soundSet = value; }
	}


	protected override void OnEnable()
	{
		base.OnEnable();
		if (!m_cachedValues)
		{
			CacheValues();
		}
		if( ReferenceEquals( m_audioSource, null ) )
		{
			m_audioSource = GetComponent<AudioSource>();
		}

		if (!ReferenceEquals( m_soundSet, null ) )
		{
			AudioClip selectedClip = m_soundSet.SelectClip();
			if( !ReferenceEquals( selectedClip, m_audioSource.clip ) )
				m_audioSource.clip = selectedClip;
		}

		if (!ReferenceEquals( m_audioSource.clip, null ) )
		{
			// m_volume is set without writing to the source, which is stopped just below. The
			// audible volume is applied when Play runs.
			m_volume = 0f;
			m_volumeScalar = VolumeRandom;
			Pitch = PitchRandom;
			m_audioSource.Stop();
			// Example: with m_delayMin 0 and m_delayMax 0.5, the minimum is raised to 0.01, so the
			// delay falls between 0.01 and 0.5.
			var delay = UnityEngine.Random.Range(Mathf.Clamp(m_delayMin, 0.01f, m_delayMax), m_delayMax);
			// Invoke calls the private Play method by its name string, so renaming Play would stop
			// the scheduled start from happening.
			Invoke("Play", delay);
		}
		else
		{
			m_hasPlayed = true;
		}
	}


	protected override void OnDisable()
	{
		RestoreValues();
		CancelInvoke();
		StopAllCoroutines();

		m_fadeInCoroutine = null;
		m_hasPlayed = false;
		base.OnDisable();
	}

    public float PitchRandom
    {
        get { return UnityEngine.Random.Range(m_pitchScalarMin, m_pitchScalarMax); }
    }

    public float VolumeRandom
    {
        get { return UnityEngine.Random.Range(m_volumeScalarMin, m_volumeScalarMax); }
    }


public override void PreSimulate(float a_time, float a_dt, bool a_playing, bool a_jump)
	{
		base.PreSimulate(a_time, a_dt, a_playing, a_jump);

		if(m_audioSource != null && m_audioSource.enabled && m_audioSource.clip != null)
		{
			// The target time is a_time plus a_dt. When paused or jumping, the source is stopped
			// and moved to that time. When playing, it starts from that time unless already
			// playing. Past the clip's end, the source is stopped.
			var time = a_time + a_dt;
			if(!a_playing || a_jump)
			{
				if(time < m_audioSource.clip.length)
				{
					m_audioSource.Stop();
					m_audioSource.time = time;
				}
			}

			if(a_playing && time < m_audioSource.clip.length)
			{
				if(!m_audioSource.isPlaying)
				{
					m_audioSource.time = time;
					m_audioSource.Play();
				}
			}
			else
			{
				if(m_audioSource.isPlaying)
				{
					m_audioSource.Stop();
					m_audioSource.time = time;
				}
			}
		}
	}

	private void Play()
	{
		m_hasPlayed = true;

		if(m_audioSource.enabled == true)
		{
			m_audioSource.Play();
		}

		if (m_fadeInDuration > 0)
		{
			m_fadeInCoroutine = StartCoroutine( FadeIn() );
		}
		else
		{
			Volume = 1.0f;
		}
		
	}
	
	private void Stop()
	{
		Volume = 0f;
		m_audioSource.Stop();
	}

	private IEnumerator FadeIn()
	{
		var startTime = Time.time;
		var progress = 0f;

		while (Time.time - startTime < m_fadeInDuration)
		{
			progress = (Time.time - startTime) / m_fadeInDuration;
			Volume = progress;
			yield return null;
		}

		Volume = 1f;
		m_fadeInCoroutine = null;
	}


	private IEnumerator FadeOut()
	{
		// The start time is shifted back by the share of the fade already covered. Example: from
		// volume 0.5 with a 2 second duration, the fade begins at progress 0.5 and ends after 1
		// second.
		var startTime = Time.time - (m_fadeOutDuration * (1f - m_volume));
		var progress = 0f;

		while (Time.time - startTime < m_fadeOutDuration)
		{
			progress = (Time.time - startTime) / m_fadeOutDuration;
			Volume = 1f - progress;
			yield return null;
		}
		Stop();
	}

	void CacheValues()
	{
		var target = AudioSource;
		m_referenceVolume = target.volume;
		m_referencePitch = target.pitch;
		m_cachedValues = true;
	}

	void RestoreValues()
	{
		var target = AudioSource;
		target.volume = m_referenceVolume;
		target.pitch = m_referencePitch;
		// Clearing the flag makes the next enable record the source's values again.
		m_cachedValues = false;
	}

	public override EffectChannel Channel()
	{
		return EffectChannel.Audio;
	}
}
