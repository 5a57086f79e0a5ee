/*
 * Gives the sibling PendulumArc the colorblind-appropriate materials for its three outcome bands
 * on enable, and again on each settings change while enabled. OnDisable removes the handler so a
 * disabled component stops receiving callbacks.
 */
using Fentera.Settings;
using UnityEngine;

/// <summary>
/// Sets the <see cref="PendulumArc"/> materials based on how colorblind settings have been set.
/// </summary>
[RequireComponent(typeof(PendulumArc))]
public class ColorblindPendulumArcController : MonoBehaviour
{
    [SerializeField]
    private ColorblindPendulumMaterialMapping m_hugeSuccess;

    [SerializeField]
    private ColorblindPendulumMaterialMapping m_success;

    [SerializeField]
    private ColorblindPendulumMaterialMapping m_hugeFailure;

    private void OnEnable()
    {
        // Applied once right away, even without a settings manager, so the arc has materials
        // before any change event.
        OnSettingsChanged();
        if (SettingsManager.Instance != null)
        {
            SettingsManager.Instance.OnSettingsChanged += OnSettingsChanged;
        }
    }

    private void OnDisable()
    {
        if (SettingsManager.Instance != null)
        {
            SettingsManager.Instance.OnSettingsChanged -= OnSettingsChanged;
        }
    }

    private void OnSettingsChanged()
    {
        PendulumArc arc = GetComponent<PendulumArc>();
        arc.SetMaterials(m_hugeSuccess.GetCurrentMaterial(), m_success.GetCurrentMaterial(), m_hugeFailure.GetCurrentMaterial());
    }
}
