/*
 * On enable, looks up the color for the current colorblind setting and applies it to whichever of
 * the light, mesh material and indicator are assigned; unassigned ones are skipped.
 */
using UnityEngine;

/// <summary>
/// Controls the coloring of <see cref="Indicator"/> and any meshes or lights.
/// </summary>
public class ColorblindIndicatorController : MonoBehaviour
{
  [SerializeField]
  private ColorblindMapping m_colorMapping;

  [SerializeField]
  private Light m_light;

  [SerializeField]
  private MeshRenderer m_meshRenderer;

  [SerializeField]
  private Indicator m_indicator;

  private void OnEnable()
  {
    SetColors(m_colorMapping.GetCurrentColor());
  }

  private void SetColors(Color color)
  {
    if (m_light != null)
    {
      m_light.color = color;
    }

    if (m_meshRenderer != null)
    {
      // sharedMaterial is the asset used by every renderer that references it, so all of them
      // change color.
      m_meshRenderer.sharedMaterial.color = color;
    }

    if (m_indicator != null)
    {
      m_indicator.Color = color;
    }
  }
}
