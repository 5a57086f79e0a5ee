using System;
using System.Collections.Generic;
using Fentera.Data;
using UnityEngine;

/// <summary>
/// A deck mode whose pool is the player's cards of kind T, shown in a card browser in the mode's
/// order and narrowed by the filter bar. Selecting a card of the pool adds it to the deck (a full
/// deck refuses it); selecting a card of the deck pile takes it out. Each such edit is reported
/// through OnUserModifiedCardSet.
/// </summary>
public abstract class BrowserDeckBuilderMode<T> : DeckBuilderMode where T : Card
{
    [SerializeField] private CardBrowser m_browser;
    [SerializeField] private DeckBuilderFilterBar m_filterBar;

    private List<DeckBuilderFilter> m_filters = new List<DeckBuilderFilter>();

    /// <summary>
    /// The player's cards this mode chooses from.
    /// </summary>
    public abstract PlayerCardSet CardSet { get; }

    protected override List<Card> CardPoolSourceCards
    {
        get
        {
            List<Card> cards = new List<Card>();
            foreach (Card card in CardSet.Cards)
            {
                if (card is T)
                    cards.Add(card);
            }
            cards.Sort(OnCompareCards);
            return cards;
        }
    }

    /// <summary>
    /// One filter per class of card among a_cards, when there is more than one class.
    /// </summary>
    public virtual IEnumerable<DeckBuilderFilter> GetFilters(List<Card> a_cards)
    {
        List<Type> classes = new List<Type>();
        foreach (Card card in a_cards)
        {
            if (!classes.Contains(card.GetType()))
                classes.Add(card.GetType());
        }

        if (classes.Count < 2)
            yield break;

        foreach (Type cardClass in classes)
        {
            Type filterClass = cardClass;
            yield return new DeckBuilderFilter()
            {
                FilterFunc = (b_card) => b_card.GetType() == filterClass,
            };
        }
    }

    protected abstract void OnUserModifiedCardSet();

    /// <summary>
    /// Cards already in the deck come first.
    /// </summary>
    protected virtual int OnCompareCards(Card a_cardA, Card a_cardB)
    {
        return IsInDeck(a_cardB).CompareTo(IsInDeck(a_cardA));
    }

    private bool IsInDeck(Card a_card)
    {
        return Source.Exists(c => c.Id == a_card.CardData.Id);
    }

    private void OnEnable()
    {
        List<Card> pool = CardPoolSourceCards;
        m_filters = new List<DeckBuilderFilter>(GetFilters(pool));
        m_filterBar.OnFilterSelected = ShowPool;
        m_filterBar.Init(m_filters);
        ShowPool(-1);

        m_browser.OnPageItemSelected += OnPoolCardSelected;
        m_browser.AttachEvents();
        Deck.Container.SelectableGroup.SelectAction = OnDeckCardSelected;
    }

    private void OnDisable()
    {
        m_browser.OnPageItemSelected -= OnPoolCardSelected;
        m_browser.DetachEvents();
        m_filterBar.OnFilterSelected = null;
        Deck.Container.SelectableGroup.SelectAction = null;
    }

    /// <summary>
    /// Fills the browser with the pool, narrowed by the filter at a_filterIndex (all for -1).
    /// </summary>
    private void ShowPool(int a_filterIndex)
    {
        CardContainer container = m_browser.Container;
        foreach (Card card in new List<Card>(container.Cards))
        {
            container.ReleaseCard(card);
            Destroy(card.gameObject);
        }

        DeckBuilderFilter filter = a_filterIndex >= 0 && a_filterIndex < m_filters.Count ? m_filters[a_filterIndex] : null;
        foreach (Card card in CardPoolSourceCards)
        {
            if (filter == null || filter.Check(card))
                Card.Create(card, container, true, card.CardData);
        }

        m_browser.Layout.CardCount = container.Cards.Count;
        container.RepositionCards(0f);
    }

    private void OnPoolCardSelected(UISelectable a_selectable)
    {
        Card card = a_selectable.GetComponent<Card>();
        if (card == null)
            return;

        if (!IsInsufficient)
        {
            if (m_browser.OnAddToDeckFailed != null)
                m_browser.OnAddToDeckFailed();
            return;
        }

        Source.Add(new CardData(card.CardData));
        OnDeckEdited();
    }

    private void OnDeckCardSelected(UISelectable a_selectable)
    {
        Card card = a_selectable.GetComponent<Card>();
        if (card == null)
            return;

        Source.RemoveAll(c => c.InstanceId == card.CardData.InstanceId);
        OnDeckEdited();
    }

    private void OnDeckEdited()
    {
        RefreshDeck();
        OnUserModifiedCardSet();
    }
}
