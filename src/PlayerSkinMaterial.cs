using UnityEngine;

/// <summary>
/// A renderer slot that shows the character's skin, given the ethnicity's skin material.
/// </summary>
[RequireComponent(typeof(Renderer))]
public class PlayerSkinMaterial : MonoBehaviour
{
	[SerializeField] private int m_materialIndex;

	public void Apply(Material a_skinMaterial)
	{
		Renderer skinRenderer = GetComponent<Renderer>();
		Material[] materials = skinRenderer.sharedMaterials;
		if (m_materialIndex < materials.Length)
		{
			materials[m_materialIndex] = a_skinMaterial;
			skinRenderer.sharedMaterials = materials;
		}
	}
}
