using UnityEngine;

/// <summary>
/// The materials of one outfit colour, for each kind of part that takes it.
/// </summary>
public class PlayerColourSet : MonoBehaviour
{
	public enum ColourSkinType
	{
		Armor,
		Arms,
		Model,
		Cape,
	}

	[SerializeField] private Material m_armorMaterial;
	[SerializeField] private Material m_armMaterial;
	[SerializeField] private Material m_modelMaterial;
	[SerializeField] private Material m_capeMaterial;

	public Material ArmorMaterial
	{
		get { return m_armorMaterial; }
	}

	public Material ArmMaterial
	{
		get { return m_armMaterial; }
	}

	public Material ModelMaterial
	{
		get { return m_modelMaterial; }
	}

	public Material CapeMaterial
	{
		get { return m_capeMaterial; }
	}
}
