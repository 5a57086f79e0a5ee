using UnityEngine;

/// <summary>
/// A page of settings shown as a menu. While it shows, its group holds the selection; cancelling
/// closes the page, back to the menu under it, which gets the selection back as it had it.
/// </summary>
[RequireComponent(typeof(Menu))]
public class SettingsScreen : MonoBehaviour
{
    [SerializeField] private UISelectableGroup m_selectableGroup;

    private Menu m_menu;

    private UISelectableGroup m_previousGroup;
    private UISelectable m_previousHovered;
    private bool m_previousLocked;

    protected virtual void Awake()
    {
        m_menu = GetComponent<Menu>();
        m_menu.OnTransitionStart += OnTransitionStart;
        if (m_selectableGroup != null)
            m_selectableGroup.CancelAction = s => OnControlCancel();
    }

    protected virtual void OnDestroy()
    {
        m_menu.OnTransitionStart -= OnTransitionStart;
    }

    public virtual void OnTransitionStart(Menu a_menu, bool a_showing)
    {
        if (m_selectableGroup == null)
            return;

        if (a_showing)
        {
            UISelection selection = m_selectableGroup.Selection;
            m_previousGroup = selection.SelectedGroup;
            m_previousHovered = selection.HoveredObject;
            m_previousLocked = selection.LockedGroup != null;
        }

        UISelection.UnlockGroup(m_selectableGroup);
        if (a_showing)
        {
            if (UISelection.TrySetGroup(m_selectableGroup))
                UISelection.LockGroup(m_selectableGroup);
        }
        else if (m_previousGroup != null && UISelection.TrySetGroup(m_previousGroup, m_previousHovered, m_previousHovered != null))
        {
            if (m_previousLocked)
                UISelection.LockGroup(m_previousGroup);
        }
        else
        {
            UISelection.TryClearGroup(m_selectableGroup);
        }
    }

    protected void OnControlCancel()
    {
        MenuManager.Instance.Pop(m_menu.Priority);
    }
}
