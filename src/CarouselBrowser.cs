using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Browses the cards of a container one at a time: the hovered card comes to the front, and
/// selecting the front card chooses it. A front card can show variants beside it (the sub
/// carousel), which the up and down controls swap in and out of the front.
/// </summary>
public class CarouselBrowser : MonoBehaviour
{
    [SerializeField] private CardContainer m_container;
    [SerializeField] private CardContainer m_subContainer;
    [SerializeField] private GameObject m_subUpAttachPoint;
    [SerializeField] private GameObject m_subDownAttachPoint;

    public Action<Card, bool> OnFrontCardHoveredEvent;
    public Action<Card> OnFrontCardSelectedEvent;
    public Action<bool> OnSubCardsDisplayed;

    private int m_frontIndex;

    public CardContainer Container
    {
        get { return m_container; }
    }

    public UISelectableGroup SelectableGroup
    {
        get { return m_container.SelectableGroup; }
    }

    public Card FrontCard
    {
        get { return m_frontIndex < m_container.Cards.Count ? m_container.Cards[m_frontIndex] : null; }
    }

    public GameObject SubUpAttachPoint
    {
        get { return m_subUpAttachPoint; }
    }

    public GameObject SubDownAttachPoint
    {
        get { return m_subDownAttachPoint; }
    }

    public void AttachInput()
    {
        SelectableGroup.OnChildHoveredEvent += OnChildHovered;
        SelectableGroup.SelectAction = OnSelected;
    }

    public void DetachInput()
    {
        SelectableGroup.OnChildHoveredEvent -= OnChildHovered;
        SelectableGroup.SelectAction = null;
    }

    /// <summary>
    /// Back to the first card, without variants shown.
    /// </summary>
    public void ResetBrowser()
    {
        m_frontIndex = 0;
        ClearSubCarousel();
    }

    private void OnChildHovered(UISelectableGroup a_group, UISelectable a_selectable, bool a_hovered)
    {
        Card card = a_selectable.GetComponent<Card>();
        int index = m_container.Cards.IndexOf(card);
        if (index < 0)
            return;

        if (a_hovered && index != m_frontIndex)
        {
            m_frontIndex = index;
            m_container.RepositionCards();
        }

        if (OnFrontCardHoveredEvent != null)
            OnFrontCardHoveredEvent(card, a_hovered);
    }

    private void OnSelected(UISelectable a_selectable)
    {
        Card card = a_selectable.GetComponent<Card>();
        if (card != null && card == FrontCard && OnFrontCardSelectedEvent != null)
            OnFrontCardSelectedEvent(card);
    }

    #region Sub carousel

    /// <summary>
    /// Deals the variants of the front card beside it.
    /// </summary>
    public void SetSubCarousel(List<Card> a_subCards)
    {
        Card.Deal(new CardBatchDeal.Data
        {
            Cards = new List<Card>(a_subCards),
            ToContainer = m_subContainer,
        });

        if (OnSubCardsDisplayed != null)
            OnSubCardsDisplayed(true);
    }

    /// <summary>
    /// Swaps the front card for the first variant; the front card goes to the end of the variants.
    /// </summary>
    public void SubUp()
    {
        if (m_subContainer.Cards.Count == 0 || FrontCard == null)
            return;

        Card front = FrontCard;
        Card variant = m_subContainer.Cards[0];
        Card.Deal(front, m_subContainer, m_subContainer.Cards.Count);
        Card.Deal(variant, m_container, m_frontIndex);
    }

    /// <summary>
    /// Swaps the front card for the last variant; the front card goes to the start of the
    /// variants.
    /// </summary>
    public void SubDown()
    {
        if (m_subContainer.Cards.Count == 0 || FrontCard == null)
            return;

        Card front = FrontCard;
        Card variant = m_subContainer.Cards[m_subContainer.Cards.Count - 1];
        Card.Deal(front, m_subContainer, 0);
        Card.Deal(variant, m_container, m_frontIndex);
    }

    /// <summary>
    /// Removes the variants at once; they were made only to be shown here.
    /// </summary>
    public void ClearSubCarousel()
    {
        foreach (Card card in new List<Card>(m_subContainer.Cards))
        {
            m_subContainer.RemoveCard(card, 0f);
            Destroy(card.gameObject);
        }

        if (OnSubCardsDisplayed != null)
            OnSubCardsDisplayed(false);
    }

    /// <summary>
    /// Sends the variants to the discard pile.
    /// </summary>
    public void DiscardSubCards()
    {
        foreach (Card card in new List<Card>(m_subContainer.Cards))
            Card.Discard(card);

        if (OnSubCardsDisplayed != null)
            OnSubCardsDisplayed(false);
    }

    #endregion
}
