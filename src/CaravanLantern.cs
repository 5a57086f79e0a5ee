using System.Collections;
using UnityEngine;

/// <summary>
/// The caravan's lantern. During the world intro it takes its intro light; afterwards it goes back
/// to the light it was placed with. Each change fades over the time given.
/// </summary>
[RequireComponent(typeof(Light))]
public class CaravanLantern : MonoBehaviour
{
	/// <summary>
	/// Points at whichever lantern woke last; OnDestroy clears it only if it still points here.
	/// </summary>
	private static CaravanLantern s_instance;

	[SerializeField] private float m_introIntensity;
	/// <summary>
	/// Black by default, so an intro colour left unset fades the light to black.
	/// </summary>
	[SerializeField] private Color m_introColour = Color.black;

	private Light m_light;
	private float m_defaultIntensity;
	private Color m_defaultColour;

	public static CaravanLantern Instance
	{
		get { return s_instance; }
	}

	private void Awake()
	{
		s_instance = this;
		m_light = GetComponent<Light>();
		// Read in Awake, before any fade runs, so ToDefault returns to the light as placed.
		m_defaultIntensity = m_light.intensity;
		m_defaultColour = m_light.color;
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	public void ToIntro(float a_duration)
	{
		FadeTo(m_introIntensity, m_introColour, a_duration);
	}

	public void ToDefault(float a_duration)
	{
		FadeTo(m_defaultIntensity, m_defaultColour, a_duration);
	}

	private void FadeTo(float a_intensity, Color a_colour, float a_duration)
	{
		// Stops a fade already running so two fades never write the light at once.
		StopAllCoroutines();
		// A zero or negative duration, or an inactive lantern that cannot run a coroutine, snaps
		// straight to the target.
		if (a_duration <= 0f || !isActiveAndEnabled)
		{
			m_light.intensity = a_intensity;
			m_light.color = a_colour;
			return;
		}
		StartCoroutine(Fade(a_intensity, a_colour, a_duration));
	}

	private IEnumerator Fade(float a_intensity, Color a_colour, float a_duration)
	{
		float startIntensity = m_light.intensity;
		Color startColour = m_light.color;
		float time = 0f;
		while (time < a_duration)
		{
			float t = time / a_duration;
			m_light.intensity = Mathf.Lerp(startIntensity, a_intensity, t);
			m_light.color = Color.Lerp(startColour, a_colour, t);
			time += Time.deltaTime;
			yield return null;
		}
		// The loop ends before t reaches 1, so the exact target is set here.
		m_light.intensity = a_intensity;
		m_light.color = a_colour;
	}
}
