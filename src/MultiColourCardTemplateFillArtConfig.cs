/*
 * Fades a texture's colour toward a target colour one step per ApplyColour call, and restarts the
 * fade's progress whenever SetColour picks a new target.
 */
using UnityEngine;

public class MultiColourCardTemplateFillArtConfig : CardTemplateFillArtConfig
{
	[SerializeField] private float m_lerpTime = 1f;

	private Color m_targetColour;
	private float m_time;

	private void Awake()
	{
		m_targetColour = m_colour;
	}

	public void ResetColour()
	{
		SetColour(m_colour);
	}

	public void SetColour(Color a_colour)
	{
		if (m_targetColour != a_colour)
		{
			m_time = 0f;
			m_targetColour = a_colour;
		}

	}

	public bool IsLerping(UITexture a_texture)
	{
		return a_texture.color != m_targetColour;
	}

	public override void ApplyColour(UITexture a_texture)
	{
		if (a_texture.color != m_targetColour)
		{
			m_time += Time.deltaTime;
			// The blend fraction is the time since the target changed divided by m_lerpTime, so
			// with m_lerpTime 1 the colour reaches the target after one second.
			a_texture.color = Color.Lerp(a_texture.color, m_targetColour, m_time / m_lerpTime);
		}
	}
}
