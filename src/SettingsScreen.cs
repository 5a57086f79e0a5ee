using UnityEngine;

/// <summary>
/// A page of settings shown as a menu. While it shows, its group holds the selection; cancelling
/// closes the page, back to the menu under it.
/// </summary>
[RequireComponent(typeof(Menu))]
public class SettingsScreen : MonoBehaviour
{
    [SerializeField] private UISelectableGroup m_selectableGroup;

    private Menu m_menu;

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

        UISelection.UnlockGroup(m_selectableGroup);
        if (a_showing)
        {
            if (UISelection.TrySetGroup(m_selectableGroup))
                UISelection.LockGroup(m_selectableGroup);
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
