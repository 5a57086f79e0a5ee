/*
 * Maps a channel type to named, exposed parameters on SoundManager's mixer and converts linear
 * values to and from them. Volume is stored as ten times its base-10 log and copied to each
 * attenuate variable. Pitch is kept locally, so pausing can set the mixer pitch to zero and
 * unpausing can restore it. Init loads volume from the settings.
 */
using System;
using Fentera.Settings;
using UnityEngine;

[Serializable]
public class SoundChannel
{
	private const float PitchRangeMin = 0f;
	private const float PitchRangeMax = 2f;

	public enum Type
	{
		SFX,
		Voice,
		Music,
		UI
	}

	[SerializeField]
	private Type m_type;

	[SerializeField]
	private string[] m_attenuateVariables;

	public Type ChannelType { get { return m_type; } }

	public float Volume
	{
		get
		{
			float value;
			SoundManager.Instance.Mixer.GetFloat(VolumeVariableName, out value);

			// Reverses the setter's conversion, so a stored -10 reads as 10^-1 = 0.1.
			return Mathf.Pow(10f, value / 10f);
		}
		set
		{
			// Clamping to 1e-8 avoids taking the log of zero: 0 maps to -80, 0.5 to about -3.01
			// and 1 to 0.
			float value1 = Mathf.Log10(Mathf.Max(value, 0.00000001f)) * 10f;
			var mixer = SoundManager.Instance.Mixer;
			mixer.SetFloat(VolumeVariableName, value1);
			for (int i = 0; i < m_attenuateVariables.Length; ++i)
			{
				string variable = m_attenuateVariables[i];
				mixer.SetFloat(variable, value1);
			}
		}
	}

	public float Pitch
	{
		get
		{
			// Public pitch is normalised over 0 to 2, so the default stored 1 reads as 0.5.
			return Mathf.InverseLerp(PitchRangeMin, PitchRangeMax, m_pitch);
		}

		set
		{
			m_pitch = Mathf.Lerp(PitchRangeMin, PitchRangeMax, value);

			// While paused, the value is only stored; setting Paused to false applies it.
			if (!m_paused)
				SoundManager.Instance.Mixer.SetFloat(PitchVariableName, m_pitch);
		}
	}

	private bool m_paused;
	private float m_pitch = 1f;
	public bool Paused
	{
		get
		{
			return m_paused;
		}
		set
		{
			m_paused = value;
			SoundManager.Instance.Mixer.SetFloat(PitchVariableName, m_paused ? 0f : m_pitch);
		}
	}

	private string VolumeVariableName
	{
		get
		{
			switch (m_type)
			{
				case Type.Music:
					return "MusicVolume";

				case Type.Voice:
					return "VoiceVolume";

				case Type.SFX:
					return "SFXVolume";

				case Type.UI:
					return "UIVolume";

				default:
					throw new NotSupportedException();
			}
		}
	}

	private string PitchVariableName
	{
		get
		{
			switch (m_type)
			{
				case Type.Music:
					return "MusicPitch";

				case Type.Voice:
					return "VoicePitch";

				case Type.SFX:
					return "SFXPitch";

				case Type.UI:
					return "UIPitch";

				default:
					throw new NotSupportedException();
			}
		}
	}

	public void Init()
	{
		Volume = GetVolumeFromSettings();
	}

	private float GetVolumeFromSettings()
	{
		switch (m_type)
		{
			case Type.Music:
				// Settings hold percentages, so 75 becomes 0.75; without a SettingsManager the
				// volume is 1.
				return SettingsManager.Instance ? SettingsManager.Instance.AudioSettings.MusicVolume / 100f : 1f;

			case Type.Voice:
				return SettingsManager.Instance ? SettingsManager.Instance.AudioSettings.VoiceVolume / 100f : 1f;

			case Type.SFX:
				return SettingsManager.Instance ? SettingsManager.Instance.AudioSettings.EffectVolume / 100f : 1f;

			case Type.UI:
				return SettingsManager.Instance ? SettingsManager.Instance.AudioSettings.UIVolume / 100f : 1f;

			default:
				throw new NotSupportedException();
		}
	}
}
