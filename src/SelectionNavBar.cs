using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The nav bar that follows a selection: its title, select and cancel prompts come from the context
/// texts of the hovered selectable (or of its group), and two free buttons (F2, F3) and a move hint
/// are set by whoever owns the screen. It reports each newly hovered selectable.
/// </summary>
public class SelectionNavBar : NavBar<SelectionNavBar.ControlSet>
{
    public delegate void SelectableDelegate(UISelectable a_selectable);

    /// <summary>
    /// The bar's controls for one kind of input device.
    /// </summary>
    public class ControlSet : NavBarControlSet
    {
        [SerializeField] private NavBarButton m_selectButton = null;
        [SerializeField] private NavBarButton m_cancelButton = null;
        [SerializeField] private NavBarButton m_f2Button = null;
        [SerializeField] private NavBarButton m_f3Button = null;
        [SerializeField] private NavBarControl m_moveControl = null;

        public NavBarButton SelectButton { get { return m_selectButton; } }
        public NavBarButton CancelButton { get { return m_cancelButton; } }
        public NavBarButton F2Button { get { return m_f2Button; } }
        public NavBarButton F3Button { get { return m_f3Button; } }
        public NavBarControl MoveControl { get { return m_moveControl; } }

        /// <summary>
        /// Unassigned controls are skipped, so callers can use each control without a null check.
        /// </summary>
        public override IEnumerable<NavBarControl> AllControls
        {
            get
            {
                if (m_selectButton != null)
                    yield return m_selectButton;
                if (m_cancelButton != null)
                    yield return m_cancelButton;
                if (m_f2Button != null)
                    yield return m_f2Button;
                if (m_f3Button != null)
                    yield return m_f3Button;
                if (m_moveControl != null)
                    yield return m_moveControl;
            }
        }
    }

    #region Variables

    /// <summary>
    /// This is the selection category the bar follows; it is read afresh on every Update and
    /// Refresh.
    /// </summary>
    [SerializeField] private SelectionCategory m_selectionCategory = SelectionCategory.Main;

    /// <summary>
    /// Null until set. Null is passed straight to the button, and that is how the Clear methods
    /// work.
    /// </summary>
    private NavBarButton.Data m_f2Data;
    private NavBarButton.Data m_f3Data;
    /// <summary>
    /// False by default, so the move hint stays disabled until SetMoveControl(true) is called.
    /// </summary>
    private bool m_showMoveControl;

    private UISelectable m_hoveredObject;
    /// <summary>
    /// Set only when something is hovered and never reset to null.
    /// </summary>
    private UISelectable m_lastHoveredObject;
    private UISelectableGroup m_selectedGroup;

    #endregion

    public SelectableDelegate OnObjectSelected { get; set; }

    /// <summary>
    /// The selectable hovered now, or null.
    /// </summary>
    public UISelectable HoveredObject
    {
        get { return m_hoveredObject; }
    }

    /// <summary>
    /// The last selectable hovered, kept after the hover leaves it.
    /// </summary>
    public UISelectable LastHoveredObject
    {
        get { return m_lastHoveredObject; }
    }

    private UISelection Selection
    {
        get { return UISelectionManager.GetSelection(m_selectionCategory); }
    }

    protected override void Update()
    {
        UISelection selection = Selection;
        // Refresh runs only when the hover or the selected group changes, not every frame.
        if (selection.HoveredObject != m_hoveredObject || selection.SelectedGroup != m_selectedGroup)
        {
            // A change of group alone refreshes the bar but does not raise OnObjectSelected.
            bool hoverChanged = selection.HoveredObject != m_hoveredObject;
            m_hoveredObject = selection.HoveredObject;
            m_selectedGroup = selection.SelectedGroup;
            if (m_hoveredObject != null)
                m_lastHoveredObject = m_hoveredObject;

            if (hoverChanged && OnObjectSelected != null)
                OnObjectSelected(m_hoveredObject);

            Refresh();
        }

        base.Update();
    }

    #region Buttons

    public void SetF2Button(NavBarButton.Data a_data)
    {
        m_f2Data = a_data;
        Refresh();
    }

    public void ClearF2Button()
    {
        SetF2Button(null);
    }

    public void SetF3Button(NavBarButton.Data a_data)
    {
        m_f3Data = a_data;
        Refresh();
    }

    public void ClearF3Button()
    {
        SetF3Button(null);
    }

    public void SetMoveControl(bool a_show)
    {
        m_showMoveControl = a_show;
        Refresh();
    }

    /// <summary>
    /// Shows or hides the highlight effect of the elements carrying the tag.
    /// </summary>
    public void ToggleNavBarEffect(NavBarControl.NavElementTag a_elementTag, bool a_show)
    {
        // Every assigned control is toggled, whether or not it is enabled.
        foreach (ControlSet set in ControlSets)
        {
            foreach (NavBarControl control in set.AllControls)
                control.ToggleEffect(a_elementTag, a_show);
        }
    }

    /// <summary>
    /// Sets every control again from the hovered selectable, its group and the free buttons.
    /// </summary>
    public void Refresh()
    {
        // The hover is read from the selection rather than m_hoveredObject, so a refresh from a
        // setter uses the current hover even before Update has seen it.
        UISelectable hovered = Selection.HoveredObject;
        // With nothing hovered, the selection's group supplies the texts.
        UISelectableGroup group = hovered != null ? hovered.Group : Selection.SelectedGroup;
        // With nothing hovered, inheriting is on. A hovered selectable with InheritText false
        // keeps only its own texts, even null ones.
        bool inherit = hovered == null || hovered.InheritText;

        IStringLibraryReader selectText = hovered != null ? hovered.SelectContextText : null;
        IStringLibraryReader cancelText = hovered != null ? hovered.CancelContextText : null;
        IStringLibraryReader titleText = hovered != null ? hovered.TitleContextText : null;
        StringLibrary library = hovered != null ? hovered.ContextStringLibrary : null;
        object[] titleParams = null;
        if (inherit && group != null)
        {
            if (selectText == null)
                selectText = group.SelectContextText;
            if (cancelText == null)
                cancelText = group.CancelContextText;
            // Title params come only from the group, and only when the group supplies the title. A
            // title from the hovered object gets none.
            if (titleText == null)
            {
                titleText = group.TitleContextText;
                titleParams = group.TitleContextParams;
            }
            if (library == null)
                library = group.ContextStringLibrary;
        }

        NavBarButton.Data selectData = null;
        // The select prompt needs a hovered object, but the cancel prompt needs only a group.
        if (hovered != null && selectText != null)
            selectData = new NavBarButton.Data { Action = s => { if (s != null) s.Select(); }, Text = selectText, StringLibrary = library };

        NavBarButton.Data cancelData = null;
        if (group != null && cancelText != null)
            cancelData = new NavBarButton.Data { Action = s => Selection.Cancel(), Text = cancelText, StringLibrary = library };

        // An empty array is passed when there are no params, never null.
        SetTitle(titleText, library, titleParams ?? new object[0]);

        // Every control set gets the same data, and the controls a set lacks are skipped.
        foreach (ControlSet set in ControlSets)
        {
            if (set.SelectButton != null)
                set.SelectButton.Set(selectData);
            if (set.CancelButton != null)
                set.CancelButton.Set(cancelData);
            if (set.F2Button != null)
                set.F2Button.Set(m_f2Data);
            if (set.F3Button != null)
                set.F3Button.Set(m_f3Data);
            if (set.MoveControl != null)
            {
                set.MoveControl.enabled = m_showMoveControl;
                set.MoveControl.Refresh();
            }
        }
    }

    #endregion
}
