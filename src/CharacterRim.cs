/*
 * Applies rim shading to the materials that GetTargetMats returns for a model and the configured
 * nodes. Each material gets the keyword switched on or off. Optionally it also receives rim
 * baseline, matcap texture, pulse flag, exponent, strength and a tint that follows the colorblind
 * setting. Play uses shader property IDs that are looked up in Awake. IsActive is always false.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns on and off the rim shader on an actor
/// </summary>
public class CharacterRim : ShaderProperty
{
    [SerializeField]
    private string m_keyword;

    [SerializeField]
    private bool m_enabled;

    [SerializeField]
    private ColorblindMapping m_rimTint;

    [SerializeField]
    private string[] m_multiNodes;

    [SerializeField]
    private bool m_setMaterialProperties;

    [SerializeField]
    [Range(0.0f, 1.0f)]
    private float m_rimBaseline = 0.05f;

    [SerializeField]
    [Range(0.0f, 20.0f)]
    private float m_rimExponent = 4.0f;

    [SerializeField]
    [Tooltip("If not empty and if the material has the keyword enabled then the 'Rim Exponent Special' will be used rather than 'Rim Exponent'.")]
    private string m_specialKeyword;

    [SerializeField]
    [Range(0.0f, 20.0f)]
    private float m_rimExponentSpecial;

    [SerializeField]
    [Range(0.0f, 20.0f)]
    private float m_rimStrength = 1.0f;

    [SerializeField]
    private Texture2D m_rampMatcap;

    [SerializeField]
    private bool m_pulseRim;

    /// <summary>
    /// IDs come from Shader.PropertyToID, so Play avoids looking up names by string each time it
    /// runs.
    /// </summary>
    private int m_rimBaselineShaderPropertyID;

    private int m_rimMatcapShaderPropertyID;

    private int m_pulseContributionShaderPropertyID;

    private int m_rimPowerShaderPropertyID;

    private int m_rimStrengthShaderPropertyID;

    private int m_rimMatcapTintShaderPropertyID;

    public override bool IsActive
    {
        get { return false; }
    }

    private void Awake()
    {
        m_rimBaselineShaderPropertyID = Shader.PropertyToID("_RimBaseline");
        m_rimMatcapShaderPropertyID = Shader.PropertyToID("_RimMatcap");
        m_pulseContributionShaderPropertyID = Shader.PropertyToID("_PulseContribution");
        m_rimPowerShaderPropertyID = Shader.PropertyToID("_RimPower");
        m_rimStrengthShaderPropertyID = Shader.PropertyToID("_RimStrength");
        m_rimMatcapTintShaderPropertyID = Shader.PropertyToID("_RimMatcapTint");
    }

    public override void Play(Model a_model)
    {
        List<Material> materials = GetTargetMats(a_model, m_multiNodes);

        foreach (Material material in materials)
        {
            if (m_enabled)
            {
                material.EnableKeyword(m_keyword);
            }
            else
            {
                material.DisableKeyword(m_keyword);
            }

            if (m_setMaterialProperties)
            {
                // Chosen per material: the special exponent applies only when a special keyword is
                // configured and already enabled on that material.
                float rimExponent = (string.IsNullOrEmpty(m_specialKeyword) || !material.IsKeywordEnabled(m_specialKeyword))
                    ? m_rimExponent
                    : m_rimExponentSpecial;

                material.SetFloat(m_rimBaselineShaderPropertyID, m_rimBaseline);
                material.SetTexture(m_rimMatcapShaderPropertyID, m_rampMatcap);
                // The pulse flag is passed to the shader as a float, 1 or 0.
                material.SetFloat(m_pulseContributionShaderPropertyID, m_pulseRim ? 1.0f : 0.0f);
                material.SetFloat(m_rimPowerShaderPropertyID, rimExponent);
                material.SetFloat(m_rimStrengthShaderPropertyID, m_rimStrength);
                // The tint reflects the colorblind setting at the moment Play runs.
                material.SetColor(m_rimMatcapTintShaderPropertyID, m_rimTint.GetCurrentColor());
            }
        }
    }
}
