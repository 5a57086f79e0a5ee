using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays a container's cards out as pages: the cards of the current page side by side, the few
/// cards before and after it stacked at the page's left and right (the side bars), the rest
/// hidden. The page starts at PageStartIndex; CardCount is how many cards the pages cover.
/// </summary>
public class AltCardBrowserLayout : CardContainerLayout
{
    public delegate void PageChangeDelegate();

    [SerializeField] private int m_pageSize = 5;
    [SerializeField] private float m_cardSpacing = 0.7f;
    [SerializeField] private float m_sideBarGap = 0.5f;
    [SerializeField] private Vector3 m_sideBarStep = new Vector3(0.05f, 0.002f, 0f);
    [SerializeField] private int m_sideBarCount = 3;

    private int m_pageStartIndex;
    private int m_cardCount;

    public PageChangeDelegate OnPageChange;

    /// <summary>
    /// Moves every card, for a layout placed off the container's centre.
    /// </summary>
    public Vector3 RootPosOffset { get; set; }

    public int CardCount
    {
        get { return m_cardCount; }
        set
        {
            m_cardCount = value;
            PageStartIndex = m_pageStartIndex;
        }
    }

    public int PageSize
    {
        get { return m_pageSize; }
    }

    /// <summary>
    /// Where the page's middle card sits in the page.
    /// </summary>
    public int PageCentreOffset
    {
        get { return m_pageSize / 2; }
    }

    /// <summary>
    /// The first card of the page, kept so that the page stays full where it can.
    /// </summary>
    public int PageStartIndex
    {
        get { return m_pageStartIndex; }
        set
        {
            int start = Mathf.Clamp(value, 0, Mathf.Max(0, m_cardCount - m_pageSize));
            if (start == m_pageStartIndex)
                return;

            m_pageStartIndex = start;
            if (OnPageChange != null)
                OnPageChange();
        }
    }

    public CardContainer.Location GetCardLocation(Card a_card, List<Card> a_cards)
    {
        return GetLocation(a_cards.IndexOf(a_card));
    }

    private CardContainer.Location GetLocation(int a_index)
    {
        if (a_index >= m_pageStartIndex && a_index < m_pageStartIndex + m_pageSize)
            return CardContainer.Location.Page;

        if (a_index >= m_pageStartIndex - m_sideBarCount && a_index < m_pageStartIndex + m_pageSize + m_sideBarCount)
            return CardContainer.Location.SideBar;

        return CardContainer.Location.Hidden;
    }

    public override Vector3 GetCardPosition(Card a_card, List<Card> a_cards, int a_index)
    {
        int pageCount = Mathf.Min(m_pageSize, a_cards.Count - m_pageStartIndex);
        float halfWidth = (pageCount - 1) * 0.5f * m_cardSpacing;
        Vector3 position;

        if (a_index < m_pageStartIndex)
        {
            int depth = m_pageStartIndex - a_index;
            position = new Vector3(-halfWidth - m_sideBarGap, 0f, 0f) - Vector3.Scale(m_sideBarStep, new Vector3(depth, -depth, 0f));
        }
        else if (a_index >= m_pageStartIndex + m_pageSize)
        {
            int depth = a_index - (m_pageStartIndex + m_pageSize) + 1;
            position = new Vector3(halfWidth + m_sideBarGap, 0f, 0f) + Vector3.Scale(m_sideBarStep, new Vector3(depth, depth, 0f));
        }
        else
        {
            position = new Vector3((a_index - m_pageStartIndex) * m_cardSpacing - halfWidth, 0f, 0f);
        }

        return position + RootPosOffset;
    }

    public override bool GetVisibility(CardContainer a_container, Card a_card, List<Card> a_cards, int a_index)
    {
        return GetLocation(a_index) != CardContainer.Location.Hidden;
    }
}
