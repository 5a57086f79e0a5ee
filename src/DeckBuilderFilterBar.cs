/*
 * Builds a row of filter buttons with dividers between them, keeps track of which one is active,
 * and raises OnFilterSelected when that changes. Init destroys whatever the previous call built,
 * creates one button per filter, and spreads the buttons across the underline's width. Button
 * clicks and the left/right nav buttons, which Start binds to Prev and Next, all end in
 * SetActiveIndex. The input-manager subscription is tied to the enabled state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DeckBuilderFilterBar : NavBar<DeckBuilderFilterBarControlSet>
{
    [SerializeField] private DeckBuilderFilterButton m_buttonPrefab = null;
    [SerializeField] private UIGrid m_grid = null;
    [SerializeField] private GameObject m_dividerPrefab = null;
    [SerializeField] private UISelectableGroup m_selectableGroup = null;
    [SerializeField] private UISprite m_underline = null;

    private List<DeckBuilderFilterButton> m_buttons = new List<DeckBuilderFilterButton>();
    private List<GameObject> m_dividers = new List<GameObject>();
    /// <summary>
    /// After Init this is -1, meaning no button is active; before the first Init it starts at 0.
    /// </summary>
    private int m_activeIndex = 0;
    /// <summary>
    /// Gates only Next and Prev; clicking a filter button directly still changes the active index.
    /// </summary>
    private bool m_allowInput = true;
    private bool m_showing = false;

    public delegate void IndexDelegate(int a_index);
    public IndexDelegate OnFilterSelected;

    public int ActiveIndex { get { return m_activeIndex; } }
    public bool IsEmpty { get { return m_buttons.Count == 0; } }
    public bool AllowInput { get { return m_allowInput; } set { m_allowInput = value; } }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Paired with the removal in OnDisable so a disabled bar gets no input events and the
        // handler is never added twice.
        UIInputManager.OnInputButton += OnInputButton;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        UIInputManager.OnInputButton -= OnInputButton;
    }

    protected override void Start()
    {
        base.Start();
        foreach(DeckBuilderFilterBarControlSet set in ControlSets)
        {
            // The right button steps forward and the left button steps back through the filters.
            NavBarButton.Data rightData = new NavBarButton.Data { Action = Next, AllowKMInput = false };
            set.RightButton.Set(rightData);
            NavBarButton.Data leftData = new NavBarButton.Data { Action = Prev, AllowKMInput = false };
            set.LeftButton.Set(leftData);
        }
    }

    private void OnInputButton(InputButton a_inputButton)
    {
        // Input presses are ignored while the bar is hidden.
        if(IsVisible)
        {
            DeckBuilderFilterBarControlSet controlSet = ControlSet;
            if(controlSet != null)
            {
                NavBarButton leftButton = controlSet.LeftButton;
                if(leftButton.CanPress(a_inputButton))
                    leftButton.OnSelected(null);
                NavBarButton rightButton = controlSet.RightButton;
                if(rightButton.CanPress(a_inputButton))
                    rightButton.OnSelected(null);
            }
        }
    }

    public void Init(IEnumerable<DeckBuilderFilter> a_filters)
    {
        for(int i = m_buttons.Count - 1; i >= 0; i--)
        {
            // DestroyImmediate removes the old children at once, so the Reposition below lays out
            // only what remains.
            DestroyImmediate(m_buttons[i].gameObject);
        }
        m_buttons.Clear();

        for(int i = m_dividers.Count - 1; i >= 0; i--)
        {
            DestroyImmediate(m_dividers[i]);
        }
        m_dividers.Clear();
        
        m_grid.Reposition();

        // With -1, a later SetActiveIndex(0) counts as a change and fires the event; Next from
        // here selects index 0, while Prev does nothing.
        m_activeIndex = -1;

        int index = 0;
        int dividerCount = 0;
        foreach(DeckBuilderFilter filter in a_filters)
        {
            // A divider goes before every button except the first, so n filters give n-1 dividers.
            if(index > 0)
            {
                var divider = ObjectUtils.Instantiate(m_dividerPrefab, m_grid.transform, true);
                m_dividers.Add(divider);
                dividerCount++;
            }
                

            CreateButton(filter, index);
            index++;
        }

        if(index > 0)
        {
            // Each button and divider gets an equal share, plus one spare slot: 3 filters and 2
            // dividers divide by 6, so an underline 600 wide gives cells 100 wide.
            m_grid.cellWidth = m_underline.width / (float)(index + dividerCount + 1);
            m_grid.Reposition();
            Vector3 pos = m_grid.transform.position;
            // Lines the grid's x position up with the underline.
            pos.x = m_underline.transform.position.x;
            m_grid.transform.position = pos;

            Transition.SetAutoShow();
        }
        else
        {
            // With no filters, the bar hides itself instead of showing an empty row.
            Transition.SetAutoHide(true);
        }
    }

    private void CreateButton(DeckBuilderFilter a_filter, int a_index)
    {
        DeckBuilderFilterButton button = ObjectUtils.Instantiate(m_buttonPrefab, m_grid.transform, true);
        m_selectableGroup.Add(button.Selectable);
        button.Init(a_filter, a_index);
        button.OnSelected += OnButtonSelected;
        // New buttons start inactive; SetActiveIndex decides which one shows as active.
        button.ShowActive(false);

        m_buttons.Add(button);
    }

    public void SetActiveIndex(int a_index)
    {
        // Setting the same index again does nothing and raises no event.
        if(a_index != m_activeIndex)
        {
            m_activeIndex = a_index;

            for(int i = 0; i < m_buttons.Count; i++)
            {
                DeckBuilderFilterButton btn = m_buttons[i];
                // Matches by each button's Index, which is its creation position in Init.
                btn.ShowActive(btn.Index == m_activeIndex);
            }


            if(OnFilterSelected != null)
                OnFilterSelected(m_activeIndex);
        }
    }

    private void OnButtonSelected(DeckBuilderFilterButton a_button)
    {
        SetActiveIndex(a_button.Index);
    }

    private void Next(UISelectable a_selectable)
    {
        if(AllowInput == false)
            return;

        int index = ActiveIndex;
        // Stops at the last button and does not wrap around; Prev likewise stops at 0.
        if(index < m_buttons.Count - 1)
            SetActiveIndex(index + 1);
    }

    private void Prev(UISelectable a_selectable)
    {
        if(AllowInput == false)
            return;

        int index = ActiveIndex;
        if(index > 0)
            SetActiveIndex(index - 1);
    }

    /// <summary>
    /// Buttons whose filter meets the condition are drawn in the empty colour, and all others in
    /// the default colour.
    /// </summary>
    public void UpdateFilterAppearance(Func<DeckBuilderFilter, bool> a_condition)
    {
        for(int i = 0; i < m_buttons.Count; i++)
        {
            DeckBuilderFilterButton button = m_buttons[i];
            button.Empty = a_condition(button.Filter);
        }
    }
}
