using UnityEngine;

/// <summary>
/// The map's tab that leads to the customisation screen.
/// </summary>
public class UICustomisationNavTab : UINavTab
{
    [SerializeField] private Transition m_transition;

    public bool IsTransitioning()
    {
        return m_transition.IsTransitioning;
    }

    /// <summary>
    /// Shows the tab's own title.
    /// </summary>
    public void Set()
    {
        SetTitle(Title, UIManager.StringLibrary);
    }
}
