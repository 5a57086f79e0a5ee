using UnityEngine;

/// <summary>
/// The selection of one SelectionCategory: the group that takes input, the selectable hovered in
/// it, and the locks and block that hold them. The static calls act on the selection of the
/// object they are given (a group, a selectable or any other IUISelectionObject, which then names
/// its whole category).
/// Navigation and scrolling come from UIInputManager; selecting and cancelling from the
/// selectables themselves, which the interface camera sends the keys to as the hovered object.
/// Only the selection that takes the input (UISelectionManager.InputSelection) gets them; a lower
/// one keeps its group, hover and locks meanwhile.
/// </summary>
public class UISelection
{
    #region Variables

    private UISelectableGroup m_selectedGroup;
    private UISelectable m_hoveredObject;

    private UISelectableGroup m_lockedGroup;
    private UISelectableGroup m_lockScope;
    private UISelectable m_lockedObject;

    private bool m_isBlocked;

    #endregion

    public UISelection()
    {
        UIInputManager.OnNavigate += OnNavigate;
        UIInputManager.OnScroll += OnScroll;
    }

    #region Properties

    public UISelectableGroup SelectedGroup
    {
        get { return m_selectedGroup; }
    }

    public UISelectable HoveredObject
    {
        get { return m_hoveredObject; }
    }

    /// <summary>
    /// While set, only this group (or a group inside the lock's scope) can take the selection.
    /// </summary>
    public UISelectableGroup LockedGroup
    {
        get { return m_lockedGroup; }
    }

    /// <summary>
    /// While set, the hover stays on this selectable.
    /// </summary>
    public UISelectable LockedObject
    {
        get { return m_lockedObject; }
    }

    /// <summary>
    /// Set by BlockSelection; the next group that takes the selection lifts it.
    /// </summary>
    public bool IsBlocked
    {
        get { return m_isBlocked; }
    }

    #endregion

    #region Static access

    private static UISelection Of(IUISelectionObject a_object)
    {
        return UISelectionManager.GetSelection(a_object.SelectionCategory);
    }

    /// <summary>
    /// The group an object stands for: a group itself, a selectable's group, or null for any other
    /// object (which stands for its whole category).
    /// </summary>
    private static UISelectableGroup GroupOf(IUISelectionObject a_object)
    {
        UISelectableGroup group = a_object as UISelectableGroup;
        if (group != null)
            return group;

        UISelectable selectable = a_object as UISelectable;
        if (selectable != null)
            return selectable.Group;

        return null;
    }

    /// <summary>
    /// Drops hover, group and locks of the object's selection and blocks it.
    /// </summary>
    public static void BlockSelection(IUISelectionObject a_object)
    {
        Of(a_object).Block();
    }

    public static void BlockSelectionByCategory(SelectionCategory a_category)
    {
        UISelectionManager.GetSelection(a_category).Block();
    }

    /// <summary>
    /// Locks the selection on the object's group (the selected group for an object that is not a
    /// group or selectable). A scope lets the selection move to that group and the groups below it.
    /// </summary>
    public static void LockGroup(IUISelectionObject a_object, UISelectableGroup a_scope = null)
    {
        UISelection selection = Of(a_object);
        UISelectableGroup group = GroupOf(a_object);
        selection.m_lockedGroup = group != null ? group : selection.m_selectedGroup;
        selection.m_lockScope = a_scope;
    }

    /// <summary>
    /// Holds the hover on the object currently hovered, if it belongs to the object's group.
    /// </summary>
    public static void LockHoveredObject(IUISelectionObject a_object)
    {
        UISelection selection = Of(a_object);
        if (selection.m_hoveredObject != null && selection.Owns(a_object, selection.m_hoveredObject))
            selection.m_lockedObject = selection.m_hoveredObject;
    }

    public static void UnlockGroup(IUISelectionObject a_object)
    {
        UISelection selection = Of(a_object);
        selection.m_lockedGroup = null;
        selection.m_lockScope = null;
    }

    public static void UnlockHoveredObject(IUISelectionObject a_object)
    {
        Of(a_object).m_lockedObject = null;
    }

    /// <summary>
    /// Deselects the object's group (any group for other objects) unless the selection is locked.
    /// </summary>
    public static bool TryClearGroup(IUISelectionObject a_object)
    {
        UISelection selection = Of(a_object);
        if (selection.m_lockedGroup != null || selection.m_selectedGroup == null)
            return false;

        UISelectableGroup group = GroupOf(a_object);
        if (group == null && !(a_object is UISelectable))
            group = selection.m_selectedGroup;

        if (group != selection.m_selectedGroup)
            return false;

        if (!selection.SetHovered(null, false))
            return false;

        selection.SetSelectedGroup(null);
        return true;
    }

    /// <summary>
    /// Drops the hover if it is on the object's group (anywhere for other objects) and not locked.
    /// </summary>
    public static bool TryClearHover(IUISelectionObject a_object)
    {
        UISelection selection = Of(a_object);
        if (selection.m_hoveredObject == null || !selection.Owns(a_object, selection.m_hoveredObject))
            return false;

        return selection.SetHovered(null, false);
    }

    /// <summary>
    /// Hovers a selectable of the selected group (or of a group linked to it), unless the hover is
    /// locked elsewhere.
    /// </summary>
    public static bool TryHover(UISelectable a_selectable)
    {
        UISelection selection = a_selectable.Selection;
        if (selection.m_isBlocked || a_selectable.Group == null || selection.m_selectedGroup == null || !selection.m_selectedGroup.Includes(a_selectable.Group) || !a_selectable.IsValid)
            return false;

        return selection.SetHovered(a_selectable, false);
    }

    /// <summary>
    /// Gives the selection to a group, hovering its last hovered (or default) selectable when
    /// a_hover is set, and otherwise only remembering it as where navigation starts.
    /// </summary>
    public static bool TrySetGroup(UISelectableGroup a_group, bool a_hover = true)
    {
        return TrySetGroup(a_group, null, a_hover);
    }

    /// <summary>
    /// Gives the selection to a group with a_selectable as the one to hover (or to start navigation
    /// from when a_hover is off). Fails for a disabled group and for a group outside the lock.
    /// </summary>
    public static bool TrySetGroup(UISelectableGroup a_group, UISelectable a_selectable, bool a_hover = true)
    {
        if (a_group == null || !a_group.enabled)
            return false;

        UISelection selection = a_group.Selection;
        if (selection.m_lockedGroup != null && a_group != selection.m_lockedGroup && !selection.InLockScope(a_group))
            return false;

        selection.m_isBlocked = false;

        if (selection.m_selectedGroup != a_group)
        {
            // The hover belongs to the group that had the selection.
            selection.SetHovered(null, false);
            selection.SetSelectedGroup(a_group);
        }

        UISelectable target = a_selectable != null ? a_selectable : a_group.LastHovered;
        if (target != null)
        {
            if (a_hover && target.IsValid)
                selection.SetHovered(target, false);
            else
                a_group.RememberHovered(target);
        }

        return true;
    }

    /// <summary>
    /// Empties every selection (the game's restart).
    /// </summary>
    public static void StaticReset()
    {
        UISelectionManager.Reset();
    }

    #endregion

    #region Selection

    /// <summary>
    /// True when the selectable lies in what the object stands for: its group, or its category for
    /// an object that is not a group or selectable.
    /// </summary>
    private bool Owns(IUISelectionObject a_object, UISelectable a_selectable)
    {
        if (a_object is UISelectable)
            return a_selectable == (UISelectable)a_object || a_selectable.Group == ((UISelectable)a_object).Group;

        UISelectableGroup group = GroupOf(a_object);
        return group == null || a_selectable.Group == group;
    }

    private bool InLockScope(UISelectableGroup a_group)
    {
        if (m_lockScope == null)
            return false;

        for (Transform t = a_group.transform; t != null; t = t.parent)
        {
            if (t == m_lockScope.transform)
                return true;
        }
        return false;
    }

    private void Block()
    {
        m_lockedObject = null;
        m_lockedGroup = null;
        m_lockScope = null;
        SetHovered(null, true);
        SetSelectedGroup(null);
        m_isBlocked = true;
    }

    private void SetSelectedGroup(UISelectableGroup a_group)
    {
        UISelectableGroup previous = m_selectedGroup;
        m_selectedGroup = a_group;

        if (previous != null)
            previous.RaiseFocus(false);
        if (a_group != null)
            a_group.RaiseFocus(true);
        ShowHover();
    }

    /// <summary>
    /// The interface camera sends the keys to what the selection that takes the input hovers.
    /// </summary>
    private static void ShowHover()
    {
        UISelection input = UISelectionManager.InputSelection;
        UICamera.hoveredObject = input != null && input.m_hoveredObject != null ? input.m_hoveredObject.gameObject : null;
    }

    /// <summary>
    /// Moves the hover, telling the old and new selectables (and their groups). A locked hover only
    /// moves when forced.
    /// </summary>
    private bool SetHovered(UISelectable a_selectable, bool a_force)
    {
        if (a_selectable == m_hoveredObject)
            return true;

        if (m_lockedObject != null && !a_force)
            return false;

        UISelectable previous = m_hoveredObject;
        m_hoveredObject = a_selectable;
        if (a_force)
            m_lockedObject = null;

        ShowHover();

        if (previous != null)
            previous.RaiseHover(false);

        if (a_selectable != null)
        {
            if (a_selectable.Group != null)
                a_selectable.Group.RememberHovered(a_selectable);
            a_selectable.RaiseHover(true);
        }
        return true;
    }

    /// <summary>
    /// Called by a selectable that is going away or stops being selectable.
    /// </summary>
    internal void Forget(UISelectable a_selectable)
    {
        if (m_hoveredObject == a_selectable)
            SetHovered(null, true);
    }

    /// <summary>
    /// Called by a group that is disabled or destroyed while it has the selection.
    /// </summary>
    internal void Forget(UISelectableGroup a_group)
    {
        if (m_selectedGroup != a_group)
            return;

        SetHovered(null, true);
        SetSelectedGroup(null);
        if (m_lockedGroup == a_group)
        {
            m_lockedGroup = null;
            m_lockScope = null;
        }
    }

    /// <summary>
    /// The cancel input: the hovered selectable cancels, or the group's fallthrough when nothing is
    /// hovered.
    /// </summary>
    public void Cancel()
    {
        if (m_isBlocked || m_selectedGroup == null)
            return;

        UISelectable target = m_hoveredObject != null ? m_hoveredObject : m_selectedGroup.FallthroughSelectable;
        target.Cancel();
    }

    private void OnNavigate(InputButton a_inputButton)
    {
        if (m_isBlocked || m_selectedGroup == null || UISelectionManager.InputSelection != this)
            return;

        UISelectableGroup group = m_selectedGroup;
        if (group.OnNavigateEvent != null)
            group.OnNavigateEvent(a_inputButton);

        // A handler that moved the selection elsewhere has dealt with the input.
        if (m_selectedGroup != group || m_lockedObject != null)
            return;

        if (m_hoveredObject == null)
        {
            // The first move only shows where navigation starts.
            UISelectable start = group.LastHovered;
            if (start != null && start.IsValid)
                SetHovered(start, false);
            return;
        }

        m_hoveredObject.Navigate(a_inputButton);
    }

    private void OnScroll(float a_delta)
    {
        if (m_isBlocked || m_selectedGroup == null || UISelectionManager.InputSelection != this)
            return;

        if (m_hoveredObject != null)
            m_hoveredObject.Scroll(a_delta);
        else if (m_selectedGroup.ScrollAction != null)
            m_selectedGroup.ScrollAction(null, a_delta);
    }

    /// <summary>
    /// Unhooks from the input; the selection is no longer used.
    /// </summary>
    internal void Release()
    {
        UIInputManager.OnNavigate -= OnNavigate;
        UIInputManager.OnScroll -= OnScroll;
    }

    #endregion
}
