/*
 * Action that shows up to m_num cards from linked prefabs one at a time. Each card is created
 * offscreen and zoomed, and once the player confirms it, it is discarded or dealt to its default
 * container before the next one is made. Picks follow list order or are random, and m_usedCards
 * tracks them; GetCards lists every resolvable link for ICardHolder users.
 */
using System.Collections.Generic;
using System.Linq;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;


[Name("Add to Deck")]
[Category("Card")]
public class AddToDeckTask : ActionTask, ICardHolder
{
    [SerializeField, HideInInspector]
    public CardLink[] m_cardPrefabs;

    [SerializeField, HideInInspector]
    public bool m_discard;

    [SerializeField, HideInInspector]
    public bool m_random;

    [SerializeField, HideInInspector]
    public int m_num = 1;

    // Private data

    private List<Card> m_usedCards = new List<Card>();

    // Task overrides

    protected override void OnExecute()
    {
        base.OnExecute();

        // A task run again, as a looping tree does, starts with no cards used.
        m_usedCards.Clear();

        CreateNextCard();
    }

    // Private methods

    private void CreateNextCard()
    {
        Card card = null;

        // In list order the link index is the used count, so an m_num of 3 shows links 0, 1 and 2.
        if (m_usedCards.Count < m_num)
        {
            if (m_random)
            {
                // Random picks drop cards already used, compared by reference, so none repeats;
                // when none remain the pick stays null.
                List<Card> remainingCards = m_cardPrefabs.Resolve().Where(c => !m_usedCards.ContainsRef(c)).ToList();
                if (remainingCards.Any())
                {
                    int index = Random.Range(0, remainingCards.Count);
                    card = remainingCards[index];
                }
            }
            else
            {
                card = m_cardPrefabs[m_usedCards.Count].Resolve();
            }
        }

        // A null pick ends the action; it comes from reaching m_num (an m_num of 0 ends at once),
        // an exhausted random pool or an unresolved link.
        if (card != null)
        {
            m_usedCards.Add(card);

            DeckManager deckManager = DeckManager.Instance;
            Card newCard = Card.Create(card, deckManager.OffscreenContainer);

            CardZoom.ZoomData zoomData = new CardZoom.ZoomData
            {
                Card = newCard,
                ConfirmAction = OnUnzoom
            };

            UI3D.Instance.CardZoom.Zoom(zoomData);
        }
        else
        {
            EndAction();
        }
    }

    private void OnUnzoom(Card a_card)
    {
        if (m_discard)
        {
            Card.Discard(a_card);
        }
        else
        {
            DeckManager deckManager = DeckManager.Instance;
            CardContainer container = deckManager.GetDefaultContainer(a_card.CardType);

            Card.Deal(a_card, container);
        }

        // Continuing from the confirm callback keeps the action running until every card has been
        // confirmed.
        CreateNextCard();
    }

    public IEnumerable<Card> GetCards()
    {
        if (m_cardPrefabs != null)
        {
            for (int i = 0; i < m_cardPrefabs.Length; ++i)
            {
                Card card = m_cardPrefabs[i].Resolve();
                if (card != null)
                    yield return card;
            }
        }
    }
}
