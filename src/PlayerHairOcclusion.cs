using UnityEngine;

/// <summary>
/// On the head: hides the head's own hair under a style (blend mask), shows stubble where the
/// style leaves it, and paints the warpaint mask in its colours.
/// </summary>
[RequireComponent(typeof(Renderer))]
public class PlayerHairOcclusion : MonoBehaviour
{
	private MaterialPropertyBlock m_propertyBlock;

	public void Apply(Texture a_hairBlendMask, Texture a_hairStubbleMask, Texture a_warpaintMask, int a_warpaintColour, float a_stubbleAmount, Color a_stubbleColour)
	{
		Renderer headRenderer = GetComponent<Renderer>();

		Material material = headRenderer.material;
		material.SetTexture("_HairBlendMask", a_hairBlendMask);
		material.SetTexture("_HairStubbleMask", a_hairStubbleMask);
		material.SetTexture("_FacePaintMask", a_warpaintMask);

		if (m_propertyBlock == null)
		{
			m_propertyBlock = new MaterialPropertyBlock();
		}
		m_propertyBlock.SetFloat("_StubbleAmount", a_stubbleAmount);
		m_propertyBlock.SetColor("_StubbleColor", a_stubbleColour);
		Player.Instance.Customisation.GetWarpaintColourForIndex(a_warpaintColour).UpdateMaterial(m_propertyBlock);
		headRenderer.SetPropertyBlock(m_propertyBlock);
	}
}
