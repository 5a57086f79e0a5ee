/*
 * Turns one shader keyword on or off on every material of a model's named renderer groups. When
 * m_setMaterialProperties is set, it also writes the brimstone textures, the glow colour and a
 * strength of 1 to those materials. The work happens once per Play, so IsActive always reports
 * false.
 */
using UnityEngine;

public class ShaderKeywordBrimstone : ShaderProperty
{
	[SerializeField]
	string m_keyword;
	[SerializeField]
	bool m_enabled;
	[SerializeField]
	string[] m_multiNodes;

	[SerializeField]
	bool m_setMaterialProperties;
	[SerializeField]
	Texture2D m_brimstoneCracksAlbedoHeight;
	[SerializeField]
	Texture2D m_brimstoneCracksEmissionMask;
	[SerializeField]
	Texture2D m_brimstoneCracksNormal;
	[SerializeField]
	Texture2D m_brimstoneMetallicGloss;
	[SerializeField]
	Texture2D m_brimstoneLavaFlow;
	[SerializeField]
	[ColorUsageAttribute(true, true, 0f, 8f, 0.125f, 3f)]
	Color m_brimstoneGlowColor = Color.white;

	public override bool IsActive { get { return false; } }

	public override void Play(Model a_model)
	{
		var mats = GetTargetMats(a_model, m_multiNodes);
		foreach(var mat in mats)
		{
			if(m_enabled)
				mat.EnableKeyword(m_keyword);
			else
				mat.DisableKeyword(m_keyword);

			// Textures, colour and strength are written whether the keyword was just enabled or
			// disabled; only this flag skips them.
			if(m_setMaterialProperties)
			{
				mat.SetTexture("_BrimstoneCracksAlbedoHeight", m_brimstoneCracksAlbedoHeight);
				mat.SetTexture("_BrimstoneCracksEmissionMask", m_brimstoneCracksEmissionMask);
				mat.SetTexture("_BrimstoneCracksNormal", m_brimstoneCracksNormal);
				mat.SetTexture("_BrimstoneMetallicGloss", m_brimstoneMetallicGloss);
				mat.SetTexture("_BrimstoneLavaFlow", m_brimstoneLavaFlow);
				mat.SetColor("_BrimstoneGlowColor", m_brimstoneGlowColor);
				mat.SetFloat("_BrimstoneStrength", 1f);
			}
		}
	}
}
