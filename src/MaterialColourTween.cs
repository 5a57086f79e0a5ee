using System.Collections;
using UnityEngine;

/// <summary>
/// Fades a colour property of its renderer's material between a hidden and a shown colour.
/// </summary>
[RequireComponent(typeof(Renderer))]
public class MaterialColourTween : MonoBehaviour
{
	[SerializeField] private string m_colourProperty = "_TintColor";
	[SerializeField] private Color m_shownColour = Color.white;
	[SerializeField] private Color m_hiddenColour = Color.clear;
	[SerializeField] private float m_duration = 0.5f;

	private Material m_material;

	private Material Material
	{
		get
		{
			if (m_material == null)
			{
				m_material = GetComponent<Renderer>().material;
			}
			return m_material;
		}
	}

	/// <summary>
	/// Fades to the shown colour after a_delay seconds.
	/// </summary>
	public void Show(float a_delay)
	{
		StopAllCoroutines();
		StartCoroutine(FadeTo(m_shownColour, a_delay));
	}

	public void Hide()
	{
		StopAllCoroutines();
		StartCoroutine(FadeTo(m_hiddenColour, 0f));
	}

	private IEnumerator FadeTo(Color a_colour, float a_delay)
	{
		if (a_delay > 0f)
		{
			yield return new WaitForSeconds(a_delay);
		}

		Color start = Material.GetColor(m_colourProperty);
		float time = 0f;
		while (time < m_duration)
		{
			Material.SetColor(m_colourProperty, Color.Lerp(start, a_colour, time / m_duration));
			time += Time.deltaTime;
			yield return null;
		}
		Material.SetColor(m_colourProperty, a_colour);
	}
}
