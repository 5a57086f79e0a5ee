using System;
using UnityEngine;

/// <summary>
/// Pages through a container laid out by an AltCardBrowserLayout. Hovering a side-bar card turns
/// the page to it; selecting a card of the page is reported as the page item selected.
/// </summary>
public class AltCardBrowser : MonoBehaviour
{
    [SerializeField] private CardContainer m_container;

    public Action<AltCardBrowser, int> OnChangePageIndex;
    public Action<CardContainer, Card, bool> OnPageCardHovered;
    public Action<UISelectable> OnPageItemSelected;

    public CardContainer Container
    {
        get { return m_container; }
    }

    public AltCardBrowserLayout Layout
    {
        get { return m_container.Layout as AltCardBrowserLayout; }
    }

    public void AttachEvents()
    {
        m_container.SelectableGroup.OnChildHoveredEvent += OnChildHovered;
        m_container.SelectableGroup.SelectAction = OnSelected;
    }

    public void DetachEvents()
    {
        m_container.SelectableGroup.OnChildHoveredEvent -= OnChildHovered;
        m_container.SelectableGroup.SelectAction = null;
    }

    /// <summary>
    /// Turns the page to start at the index (kept within the cards) and moves the cards there.
    /// </summary>
    public void GoTo(int a_index)
    {
        AltCardBrowserLayout layout = Layout;
        layout.PageStartIndex = a_index;
        m_container.RepositionCards();

        if (OnChangePageIndex != null)
            OnChangePageIndex(this, layout.PageStartIndex);
    }

    private void OnChildHovered(UISelectableGroup a_group, UISelectable a_selectable, bool a_hovered)
    {
        Card card = a_selectable.GetComponent<Card>();
        if (card == null)
            return;

        if (a_hovered && Layout.GetCardLocation(card, m_container.Cards) == CardContainer.Location.SideBar)
            GoTo(m_container.Cards.IndexOf(card) - Layout.PageCentreOffset);

        if (OnPageCardHovered != null)
            OnPageCardHovered(m_container, card, a_hovered);
    }

    private void OnSelected(UISelectable a_selectable)
    {
        Card card = a_selectable.GetComponent<Card>();
        if (card != null && Layout.GetCardLocation(card, m_container.Cards) == CardContainer.Location.SideBar)
        {
            GoTo(m_container.Cards.IndexOf(card) - Layout.PageCentreOffset);
            return;
        }

        if (OnPageItemSelected != null)
            OnPageItemSelected(a_selectable);
    }
}
