using UnityEngine;

/// <summary>
/// Gives the hair renderer on this object the colour of a hair colour index.
/// </summary>
[RequireComponent(typeof(Renderer))]
public class PlayerHairColour : MonoBehaviour
{
	private MaterialPropertyBlock m_propertyBlock;

	public void Apply(int a_hairColour)
	{
		if (m_propertyBlock == null)
		{
			m_propertyBlock = new MaterialPropertyBlock();
		}

		HairColourDefinitions.HairColourDefinition definition = Player.Instance.Customisation.GetHairColourForIndex(a_hairColour);
		definition.UpdateMaterial(m_propertyBlock);
		GetComponent<Renderer>().SetPropertyBlock(m_propertyBlock);
	}
}
