/*
 * Represents one filter in the bar. Init stores the filter and its position, sets the label from
 * the filter's name and string library, and routes the selectable's action to raise OnSelected
 * with this button. ShowActive toggles the active marker, and Empty recolours the label.
 */
using UnityEngine;

public class DeckBuilderFilterButton : MonoBehaviour 
{
    [SerializeField] private UILabel m_label = null;
    [SerializeField] private UISelectable m_selectable = null;
    [SerializeField] private GameObject m_active = null;
    [SerializeField] private Color m_defaultColour;
    [SerializeField] private Color m_emptyColour;

    public delegate void ButtonDelegate(DeckBuilderFilterButton a_button);
    public ButtonDelegate OnSelected;

    private int m_index;
    private DeckBuilderFilter m_filter;

    public DeckBuilderFilter Filter { get { return m_filter; } }
    public int Index { get { return m_index; } }
    public UISelectable Selectable { get { return m_selectable; } }
    public UILabel Label { get { return m_label; } }

    public bool Empty
    {
        // Write-only: true applies the empty colour, and false restores the default colour.
        set { m_label.color = value ? m_emptyColour : m_defaultColour; }
    }

    public void Init(DeckBuilderFilter a_filter, int a_index)
    {
        m_index = a_index;

        UIUtils.SetLabelText(Label, a_filter.Name, a_filter.StringLibrary);
        m_filter = a_filter;

        Selectable.SelectAction = Select;
        // Init resets the colour, so a reused button never keeps an earlier empty state.
        Empty = false;
    }

    public void ShowActive(bool a_tf)
    {
        m_active.SetActive(a_tf);
    }

    private void Select(UISelectable a_selectable)
    {
        if(OnSelected != null)
            OnSelected(this);
    }
}
