using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A set of selectables that takes the selection as one: its members are the selectables added to
/// it and those below it that no other group claims. It carries the actions and context texts its
/// members fall back on, the selectable to hover first, and remembers the last one hovered.
/// </summary>
public class UISelectableGroup : MonoBehaviour, IUISelectionObject
{
    #region Variables

    [SerializeField] private SelectionCategory m_selectionCategory = SelectionCategory.Main;
    [SerializeField] private UISelectable m_defaultSelectable;
    [SerializeField] private UISelectable m_fallthroughSelectable;
    [SerializeField] private bool m_useHistory = true;
    [SerializeField] private StringLink m_cancelContextText;

    /// <summary>
    /// Raised with true when the group takes the selection and false when it loses it.
    /// </summary>
    public Action<UISelectableGroup, bool> OnFocus;

    /// <summary>
    /// Raised for each navigation input while the group has the selection.
    /// </summary>
    public Action<InputButton> OnNavigateEvent;

    public Action<UISelectableGroup, UISelectable, bool> OnChildHoveredEvent;

    private readonly List<UISelectable> m_selectables = new List<UISelectable>();
    private readonly List<UISelectableGroup> m_groups = new List<UISelectableGroup>();
    private UISelectable m_lastHovered;
    private IStringLibraryReader m_cancelText;

    #endregion

    #region Properties

    public Action<UISelectable> SelectAction { get; set; }
    public Action<UISelectable> CancelAction { get; set; }
    public Action<UISelectable, float> ScrollAction { get; set; }

    public IStringLibraryReader TitleContextText { get; set; }
    public object[] TitleContextParams { get; set; }
    public IStringLibraryReader SelectContextText { get; set; }

    /// <summary>
    /// The cancel text set on the group, or else the one the scene gives it.
    /// </summary>
    public IStringLibraryReader CancelContextText
    {
        get { return m_cancelText ?? m_cancelContextText; }
        set { m_cancelText = value; }
    }

    public StringLibrary ContextStringLibrary { get; set; }

    /// <summary>
    /// With history the group hovers its last hovered selectable again when it takes the selection;
    /// without it, always the default one.
    /// </summary>
    public bool UseHistory
    {
        get { return m_useHistory; }
        set { m_useHistory = value; }
    }

    /// <summary>
    /// The selectable hovered first: the one set, or else the first usable member.
    /// </summary>
    public UISelectable DefaultSelectable
    {
        get
        {
            if (m_defaultSelectable != null)
                return m_defaultSelectable;

            foreach (UISelectable selectable in Selectables)
            {
                if (selectable.IsValid && !selectable.IsFallthrough)
                    return selectable;
            }
            return null;
        }
        set { m_defaultSelectable = value; }
    }

    /// <summary>
    /// The selectable that takes cancel input while nothing is hovered. Made on first use when the
    /// group has none.
    /// </summary>
    public UISelectable FallthroughSelectable
    {
        get
        {
            if (m_fallthroughSelectable == null)
            {
                GameObject fallthrough = new GameObject("Fallthrough");
                fallthrough.transform.SetParent(transform, false);
                m_fallthroughSelectable = fallthrough.AddComponent<UISelectable>();
            }
            m_fallthroughSelectable.IsFallthrough = true;
            return m_fallthroughSelectable;
        }
    }

    /// <summary>
    /// Where the group's hover starts: the last hovered member (with history, while it can still be
    /// hovered) or the default.
    /// </summary>
    public UISelectable LastHovered
    {
        get
        {
            if (m_useHistory && m_lastHovered != null && m_lastHovered.Group == this && m_lastHovered.IsValid)
                return m_lastHovered;
            return DefaultSelectable;
        }
    }

    public UISelection Selection
    {
        get { return UISelectionManager.GetSelection(m_selectionCategory); }
    }

    public SelectionCategory SelectionCategory
    {
        get { return m_selectionCategory; }
        set { m_selectionCategory = value; }
    }

    /// <summary>
    /// Groups linked to this one: while it has the selection, their selectables can be hovered and
    /// navigated to as well.
    /// </summary>
    public List<UISelectableGroup> Groups
    {
        get { return m_groups; }
    }

    /// <summary>
    /// The members: those added, then those below the group that belong to it.
    /// </summary>
    public IEnumerable<UISelectable> Selectables
    {
        get
        {
            for (int i = 0; i < m_selectables.Count; ++i)
            {
                if (m_selectables[i] != null)
                    yield return m_selectables[i];
            }

            foreach (UISelectable child in GetComponentsInChildren<UISelectable>(true))
            {
                if (!m_selectables.Contains(child) && child.Group == this)
                    yield return child;
            }
        }
    }

    #endregion

    #region Members

    public void Add(UISelectable a_selectable)
    {
        UISelectableGroup previous = a_selectable.Group;
        if (previous != null && previous != this)
            previous.Remove(a_selectable);

        if (!m_selectables.Contains(a_selectable))
            m_selectables.Add(a_selectable);
        a_selectable.JoinGroup(this);
    }

    public void Remove(UISelectable a_selectable)
    {
        RemoveMember(a_selectable, true);
    }

    /// <summary>
    /// Removes every member. With a_clearHover the hover leaves them and the last hovered one is
    /// forgotten; without it both stay, for members that are added back at once.
    /// </summary>
    public void Clear(bool a_clearHover)
    {
        UISelectable lastHovered = m_lastHovered;
        foreach (UISelectable selectable in new List<UISelectable>(Selectables))
            RemoveMember(selectable, a_clearHover);

        m_selectables.Clear();
        m_lastHovered = a_clearHover ? null : lastHovered;
    }

    /// <summary>
    /// Removes every member, with the hover and the last hovered one.
    /// </summary>
    public void ClearChildren()
    {
        Clear(true);
    }

    private void RemoveMember(UISelectable a_selectable, bool a_clearHover)
    {
        m_selectables.Remove(a_selectable);
        if (m_lastHovered == a_selectable)
            m_lastHovered = null;
        if (a_selectable != null)
            a_selectable.LeaveGroup(a_clearHover);
    }

    public void ClearHistory()
    {
        m_lastHovered = null;
    }

    #endregion

    /// <summary>
    /// True for this group and the groups linked to it.
    /// </summary>
    internal bool Includes(UISelectableGroup a_group)
    {
        return a_group == this || m_groups.Contains(a_group);
    }

    #region Selection events

    internal void RememberHovered(UISelectable a_selectable)
    {
        m_lastHovered = a_selectable;
    }

    internal void RaiseFocus(bool a_focus)
    {
        if (OnFocus != null)
            OnFocus(this, a_focus);
    }

    internal void RaiseChildHovered(UISelectable a_selectable, bool a_hovered)
    {
        if (OnChildHoveredEvent != null)
            OnChildHoveredEvent(this, a_selectable, a_hovered);
    }

    #endregion

    private void OnDisable()
    {
        Selection.Forget(this);
    }
}
