/*
 * Controller diagram variant that takes its elements only from the default layout object, which it
 * activates while deactivating the other layouts, and logs the element count before each
 * controller refresh.
 */
using UnityEngine;

public class SwitchControlDiagram : ControlDiagram
{
    [SerializeField]
    private GameObject m_defaultLayout;

    [SerializeField]
    private GameObject m_joyconLayout;

    [SerializeField]
    private GameObject m_proLayout;

    private GameObject m_currentLayout;

    protected override void PopulateControlElements()
    {
        m_joyconLayout.SetActive(false);
        m_proLayout.SetActive(false);
        m_defaultLayout.SetActive(true);
        m_currentLayout = m_defaultLayout;
        // Only the default layout is searched, inactive children included, so elements under the
        // other layouts are never shown, hidden or faded by refreshes.
        m_controlElements = m_currentLayout.GetComponentsInChildren<ControlDiagramElement>(true);
    }

    protected override void RefreshController()
    {
        Debug.Log(m_controlElements.Length + " control elements");
        base.RefreshController();
    }
}
