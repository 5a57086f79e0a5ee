using System;
using UnityEngine;

/// <summary>
/// A lighting look for the managed lights: an intensity and colour for each light named, and how
/// to fade to them. Triggering it on puts it over the looks already applied; off takes it away.
/// </summary>
public class LightingPreset : MonoBehaviour
{
	[Serializable]
	public class LightEntry
	{
		public string Identifier;
		public float Intensity;
		public Color Colour = Color.white;
	}

	[Serializable]
	public class Settings
	{
		public float Duration = 1f;
		public GoEaseType EaseType = GoEaseType.QuadInOut;
		public LightEntry[] Lights = new LightEntry[0];

		/// <summary>
		/// The entry for the light of that identifier, or null.
		/// </summary>
		public LightEntry Find(string a_identifier)
		{
			foreach (LightEntry entry in Lights)
			{
				if (entry.Identifier == a_identifier)
				{
					return entry;
				}
			}
			return null;
		}
	}

	[SerializeField] private Settings m_lightSettings = new Settings();

	public Settings LightSettings
	{
		get { return m_lightSettings; }
	}

	public void TriggerOn()
	{
		LightingManager.Instance.Add(m_lightSettings);
	}

	public void TriggerOff()
	{
		LightingManager.Instance.Remove(m_lightSettings);
	}
}
