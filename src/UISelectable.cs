using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Something the player can hover and select: a button, a card, a map slot. It belongs to a
/// UISelectableGroup (the one it was added to, or else the nearest group above it) and takes its
/// hover from that group's UISelection. Select, cancel and scroll run its own action, or its group's
/// when it has none. The interface camera reports the mouse through the OnHover, OnClick and OnKey
/// messages; sendToSelectable passes them on to another selectable.
/// </summary>
public class UISelectable : MonoBehaviour, IUISelectionObject
{
    public delegate void HoverDelegate(UISelectable a_selectable, bool a_hovered);

    #region Variables

    [SerializeField] private bool m_isSelectable = true;
    [SerializeField] private bool m_inheritText = true;
    [SerializeField] private SelectionCategory m_selectionCategory = SelectionCategory.Main;

    /// <summary>
    /// Where navigation goes from here; an unset or unusable direction picks the nearest selectable
    /// of the group that way.
    /// </summary>
    public UISelectable selectOnUp;
    public UISelectable selectOnDown;
    public UISelectable selectOnLeft;
    public UISelectable selectOnRight;

    /// <summary>
    /// Hover, click and key messages received here are handled by this selectable instead.
    /// </summary>
    public UISelectable sendToSelectable;

    public Action<UISelectable> OnSelectEvent;
    public Action<UISelectable> OnCancelEvent;
    public HoverDelegate OnHoverEvent;
    public Action<InputButton> OnNavigateEvent;

    private UISelectableGroup m_group;
    private bool m_removed;
    private bool m_isFallthrough;
    private bool m_selectableInMotion;
    private bool m_moving;
    private Vector3 m_lastPosition;

    #endregion

    #region Properties

    public Action<UISelectable> SelectAction { get; set; }
    public Action<UISelectable> CancelAction { get; set; }
    public Action<UISelectable, float> ScrollAction { get; set; }

    public IStringLibraryReader TitleContextText { get; set; }
    public IStringLibraryReader SelectContextText { get; set; }
    public IStringLibraryReader CancelContextText { get; set; }
    public StringLibrary ContextStringLibrary { get; set; }

    /// <summary>
    /// Context texts (and their library) left unset here are taken from the group.
    /// </summary>
    public bool InheritText
    {
        get { return m_inheritText; }
        set { m_inheritText = value; }
    }

    public bool IsSelectable
    {
        get { return m_isSelectable; }
        set
        {
            m_isSelectable = value;
            if (!value)
                Selection.Forget(this);
        }
    }

    /// <summary>
    /// Lets the selectable be hovered while its transform is moving (a card on its way).
    /// </summary>
    public bool SelectableInMotion
    {
        get { return m_selectableInMotion; }
        set { m_selectableInMotion = value; }
    }

    /// <summary>
    /// Can be hovered and selected now: alive, active, enabled, selectable and not moving (unless
    /// allowed to).
    /// </summary>
    public bool IsValid
    {
        get { return this != null && isActiveAndEnabled && m_isSelectable && (m_selectableInMotion || !m_moving); }
    }

    /// <summary>
    /// True for the group's stand-in that takes input when nothing is hovered.
    /// </summary>
    public bool IsFallthrough
    {
        get { return m_isFallthrough; }
        internal set { m_isFallthrough = value; }
    }

    public UISelectableGroup Group
    {
        get
        {
            if (m_group != null)
                return m_group;
            if (m_removed || transform.parent == null)
                return null;
            return transform.parent.GetComponentInParent<UISelectableGroup>();
        }
    }

    public UISelection Selection
    {
        get { return UISelectionManager.GetSelection(SelectionCategory); }
    }

    public SelectionCategory SelectionCategory
    {
        get
        {
            UISelectableGroup group = Group;
            return group != null ? group.SelectionCategory : m_selectionCategory;
        }
        set { m_selectionCategory = value; }
    }

    #endregion

    #region Group membership

    internal void JoinGroup(UISelectableGroup a_group)
    {
        m_group = a_group;
        m_removed = false;
    }

    internal void LeaveGroup(bool a_clearHover)
    {
        if (a_clearHover)
            Selection.Forget(this);
        m_group = null;
        m_removed = true;
    }

    #endregion

    #region Actions

    public void Select()
    {
        if (sendToSelectable != null)
        {
            sendToSelectable.Select();
            return;
        }

        if (!IsValid)
            return;

        UISelectableGroup group = Group;
        Action<UISelectable> action = SelectAction;
        if (action == null && group != null)
            action = group.SelectAction;

        if (OnSelectEvent != null)
            OnSelectEvent(this);
        if (action != null)
            action(this);
    }

    public void Cancel()
    {
        if (sendToSelectable != null)
        {
            sendToSelectable.Cancel();
            return;
        }

        UISelectableGroup group = Group;
        Action<UISelectable> action = CancelAction;
        if (action == null && group != null)
            action = group.CancelAction;

        if (OnCancelEvent != null)
            OnCancelEvent(this);
        if (action != null)
            action(this);
    }

    public void Scroll(float a_delta)
    {
        UISelectableGroup group = Group;
        Action<UISelectable, float> action = ScrollAction;
        if (action == null && group != null)
            action = group.ScrollAction;

        if (action != null)
            action(this, a_delta);
    }

    /// <summary>
    /// Moves the hover from this selectable one step in the direction, to the linked selectable or
    /// else to the nearest usable one of the group that way.
    /// </summary>
    public void Navigate(InputButton a_inputButton)
    {
        if (OnNavigateEvent != null)
            OnNavigateEvent(a_inputButton);

        Vector3 direction;
        UISelectable link;
        switch (a_inputButton)
        {
            case InputButton.Up:
                direction = Vector3.up;
                link = selectOnUp;
                break;
            case InputButton.Down:
                direction = -Vector3.up;
                link = selectOnDown;
                break;
            case InputButton.Left:
                direction = -Vector3.right;
                link = selectOnLeft;
                break;
            case InputButton.Right:
                direction = Vector3.right;
                link = selectOnRight;
                break;
            default:
                return;
        }

        UISelectable next = link != null && link.IsValid ? link : FindNearest(direction);
        if (next != null)
            UISelection.TryHover(next);
    }

    /// <summary>
    /// The usable selectable ahead in the direction, of the selected group and the groups linked to
    /// it, favouring those straight ahead: the distance sideways counts twice.
    /// </summary>
    private UISelectable FindNearest(Vector3 a_direction)
    {
        UISelectableGroup group = Selection.SelectedGroup;
        if (group == null)
            return null;

        List<UISelectable> candidates = new List<UISelectable>(group.Selectables);
        foreach (UISelectableGroup linked in group.Groups)
            candidates.AddRange(linked.Selectables);

        UISelectable best = null;
        float bestScore = float.MaxValue;
        Vector3 origin = transform.position;
        foreach (UISelectable selectable in candidates)
        {
            if (selectable == this || !selectable.IsValid || selectable.IsFallthrough)
                continue;

            Vector3 offset = selectable.transform.position - origin;
            float ahead = Vector3.Dot(offset, a_direction);
            if (ahead <= 0f)
                continue;

            float sideways = (offset - a_direction * ahead).magnitude;
            float score = ahead + sideways * 2f;
            if (score < bestScore)
            {
                bestScore = score;
                best = selectable;
            }
        }
        return best;
    }

    internal void RaiseHover(bool a_hovered)
    {
        if (OnHoverEvent != null)
            OnHoverEvent(this, a_hovered);

        UISelectableGroup group = Group;
        if (group != null)
            group.RaiseChildHovered(this, a_hovered);
    }

    #endregion

    #region Interface camera messages

    private void OnHover(bool a_isOver)
    {
        if (sendToSelectable != null)
        {
            sendToSelectable.OnHover(a_isOver);
            return;
        }

        if (a_isOver)
            UISelection.TryHover(this);
    }

    private void OnClick()
    {
        if (sendToSelectable != null)
        {
            sendToSelectable.OnClick();
            return;
        }

        UISelection selection = Selection;
        if (selection.IsBlocked || !IsValid)
            return;

        // A selectable outside every group (a nav bar button) answers clicks on its own.
        if (Group == null || selection.HoveredObject == this || UISelection.TryHover(this))
            Select();
    }

    private void OnKey(KeyCode a_key)
    {
        if (sendToSelectable != null)
        {
            sendToSelectable.OnKey(a_key);
            return;
        }

        if (a_key == KeyCode.Escape)
            Selection.Cancel();
        else if (a_key == KeyCode.Return && Selection.HoveredObject == this)
            Select();
    }

    #endregion

    #region Lifecycle

    private void OnEnable()
    {
        m_lastPosition = transform.position;
        m_moving = false;
    }

    private void LateUpdate()
    {
        Vector3 position = transform.position;
        m_moving = position != m_lastPosition;
        m_lastPosition = position;
    }

    private void OnDisable()
    {
        Selection.Forget(this);
    }

    private void OnDestroy()
    {
        if (m_group != null)
            m_group.Remove(this);
    }

    #endregion
}
