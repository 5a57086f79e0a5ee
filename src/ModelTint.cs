using UnityEngine;

/// <summary>
/// Tints every renderer of the model with one colour, or takes the tint off again.
/// </summary>
public class ModelTint : MonoBehaviour
{
	private const string k_tintProperty = "_TintColor";

	[SerializeField] private Color m_tintColour = Color.black;

	private MaterialPropertyBlock m_propertyBlock;

	public void Tint(bool a_tinted)
	{
		if (m_propertyBlock == null)
		{
			m_propertyBlock = new MaterialPropertyBlock();
		}

		// Without the tint the colour is clear, which leaves the materials as they are.
		m_propertyBlock.SetColor(k_tintProperty, a_tinted ? m_tintColour : Color.clear);
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
		{
			renderer.SetPropertyBlock(m_propertyBlock);
		}
	}
}
