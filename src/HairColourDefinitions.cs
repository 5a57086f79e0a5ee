/*
 * Asset listing hair colour presets that write colour, specular and anisotropic gloss, or stubble
 * colour, into a MaterialPropertyBlock. It also holds a separate stubble colour for bald heads.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "HairDefinition", menuName = "Fentera/Customisation/Hair Definition")]
public class HairColourDefinitions : ScriptableObject
{
	[Serializable]
	public struct HairColourDefinition
	{
		public Color UIColour;
		public Color Colour;
		public Color SpecColour;
		public Color StubbleColour;

		[Range(0f, 1f)]
		public float Smoothness_Specular;

		public void UpdateMaterial(MaterialPropertyBlock a_block)
		{
			a_block.SetColor("_Color", Colour);

			a_block.SetColor("_SpecColor", SpecColour);
			a_block.SetFloat("_GlossAniso", Smoothness_Specular);
		}

		public void UpdateStubble(MaterialPropertyBlock a_block)
		{
			a_block.SetColor("_StubbleColor", StubbleColour);
		}
	}

	[SerializeField]
	private HairColourDefinition[] m_hairColours;

	public int NumColours
	{
		get
		{
			return m_hairColours.Length;
		}
	}
	public HairColourDefinition GetColourForIndex(int a_index)
	{
		// Out-of-range indices are clamped: with 4 colours, index 7 gives the last entry and -2
		// gives the first.
		a_index = Mathf.Clamp(a_index, 0, m_hairColours.Length - 1);
		return m_hairColours[a_index];
	}

	public Color BaldStubbleColour;
}
