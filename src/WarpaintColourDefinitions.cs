/*
 * Asset listing warpaint presets, each with two UI colours and main and accent paint colours.
 * ColorUsage makes the paint colours HDR with alpha in the picker. Each preset also holds
 * thickness and wetness, which UpdateMaterial writes into face-paint shader properties of a
 * MaterialPropertyBlock.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "WarpaintColourDefinitions", menuName = "Fentera/Customisation/Warpaint Colour Definition")]
public class WarpaintColourDefinitions : ScriptableObject
{
	[Serializable]
	public struct WarpaintColourDefinition
	{
		[Header("UI Colours")]
		public Color PrimaryUIColour;
		public Color SecondaryUIColour;
		
		[Header("Warpaint Colours")]
		[ColorUsage(true,true,0.0f, 8.0f, 0.125f, 3.0f)]
		public Color Colour;

		[ColorUsage(true,true,0.0f, 8.0f, 0.125f, 3.0f)]
		public Color AccentColor;
		
		[Header("Application")]
		[Range(0f, 1f)]
		public float Thickness;
		
		[Range(0f, 1f)]
		public float Wetness;

		public void UpdateMaterial(MaterialPropertyBlock a_block)
		{
			a_block.SetColor("_FacePaintMainColor", Colour);
			a_block.SetColor("_FacePaintAccentColor", AccentColor);

			a_block.SetFloat("_FacePaintThickness", Thickness);
			a_block.SetFloat("_FacePaintWetness", Wetness);
		}
	}

	[SerializeField]
	private WarpaintColourDefinition[] m_warpaintColourDefinitions;

	public int NumColours
	{
		get
		{
			return m_warpaintColourDefinitions.Length;
		}
	}

	public WarpaintColourDefinition GetColourForIndex(int a_index)
	{
		// Clamps like the hair definitions: with 3 presets, index 5 returns the third and a
		// negative index returns the first.
		a_index = Mathf.Clamp(a_index, 0, m_warpaintColourDefinitions.Length - 1);
		return m_warpaintColourDefinitions[a_index];
	}
}
