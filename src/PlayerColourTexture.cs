using UnityEngine;

/// <summary>
/// A renderer slot that takes the outfit colour's material of its kind.
/// </summary>
[RequireComponent(typeof(Renderer))]
public class PlayerColourTexture : MonoBehaviour
{
	[SerializeField] private PlayerColourSet.ColourSkinType m_materialType;
	[SerializeField] private int m_materialIndex;

	public PlayerColourSet.ColourSkinType MaterialType
	{
		get { return m_materialType; }
	}

	public void Apply(Material a_material)
	{
		Renderer colourRenderer = GetComponent<Renderer>();
		Material[] materials = colourRenderer.sharedMaterials;
		if (m_materialIndex < materials.Length)
		{
			materials[m_materialIndex] = a_material;
			colourRenderer.sharedMaterials = materials;
		}
	}
}
