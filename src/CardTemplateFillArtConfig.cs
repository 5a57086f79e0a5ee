using UnityEngine;

/// <summary>
/// Put on a stat card whose art fills up with its value (the art card template with the fill
/// border is used for it): the colour and texture of the fill.
/// </summary>
public class CardTemplateFillArtConfig : MonoBehaviour
{
	[SerializeField]
	protected Color m_colour = Color.white;

	[SerializeField]
	private Texture m_fillTexture;

	/// <summary>
	/// Sets the fill on the art's draw-call material, which must exist, and colours the art.
	/// </summary>
	public void Apply(UITexture a_texture)
	{
		if (m_fillTexture != null)
		{
			a_texture.drawCall.dynamicMaterial.SetTexture("_FillTex", m_fillTexture);
		}
		ApplyColour(a_texture);
	}

	public virtual void ApplyColour(UITexture a_texture)
	{
		a_texture.color = m_colour;
	}
}
