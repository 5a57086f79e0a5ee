using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives the managed lights from a stack of lighting settings: each light fades to the values of
/// the topmost settings that name it, or to its defaults when none does.
/// </summary>
public class LightingManager : MonoBehaviour
{
	private static LightingManager s_instance;

	[SerializeField] private LightingPreset m_presetCaravanOff;
	[SerializeField] private LightingPreset m_presetMaxDarkness;
	[SerializeField] private float m_defaultDuration = 1f;

	private readonly List<ManagedLight> m_lights = new List<ManagedLight>();
	private readonly List<LightingPreset.Settings> m_settings = new List<LightingPreset.Settings>();

	public static LightingManager Instance
	{
		get { return s_instance; }
	}

	public LightingPreset Preset_CaravanOff
	{
		get { return m_presetCaravanOff; }
	}

	public LightingPreset Preset_MaxDarkness
	{
		get { return m_presetMaxDarkness; }
	}

	private void Awake()
	{
		s_instance = this;
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	/// <summary>
	/// The light fades up to the current look.
	/// </summary>
	public void RegisterLight(ManagedLight a_light)
	{
		if (!m_lights.Contains(a_light))
		{
			m_lights.Add(a_light);
			Apply(a_light, m_defaultDuration, GoEaseType.QuadInOut);
		}
	}

	public void DeregisterLight(ManagedLight a_light)
	{
		m_lights.Remove(a_light);
	}

	/// <summary>
	/// Puts the settings over the others (again on top if they were there already) and fades the
	/// lights they name to them.
	/// </summary>
	public void Add(LightingPreset.Settings a_settings)
	{
		m_settings.Remove(a_settings);
		m_settings.Add(a_settings);
		ApplyAll(a_settings.Duration, a_settings.EaseType);
	}

	/// <summary>
	/// Takes the settings away; their lights fade back to what lies under them, over the
	/// settings' own duration.
	/// </summary>
	public void Remove(LightingPreset.Settings a_settings)
	{
		if (m_settings.Remove(a_settings))
		{
			ApplyAll(a_settings.Duration, a_settings.EaseType);
		}
	}

	private void ApplyAll(float a_duration, GoEaseType a_easeType)
	{
		// Lights destroyed without deregistering are dropped.
		m_lights.RemoveAll(l => l == null);
		foreach (ManagedLight light in m_lights)
		{
			Apply(light, a_duration, a_easeType);
		}
	}

	private void Apply(ManagedLight a_light, float a_duration, GoEaseType a_easeType)
	{
		for (int i = m_settings.Count - 1; i >= 0; i--)
		{
			LightingPreset.LightEntry entry = m_settings[i].Find(a_light.Identifier);
			if (entry != null)
			{
				if (!Mathf.Approximately(a_light.TargetIntensity, entry.Intensity) || a_light.TargetColour != entry.Colour)
				{
					a_light.Tween(a_duration, a_easeType, a_light.Light.intensity != entry.Intensity, entry.Intensity, a_light.Light.color != entry.Colour, entry.Colour);
				}
				return;
			}
		}

		a_light.ApplyDefaults(a_duration, a_easeType);
	}
}
