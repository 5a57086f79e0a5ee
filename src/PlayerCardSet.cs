using System.Collections.Generic;
using Fentera.Data;
using UnityEngine;

/// <summary>
/// One of the player's card collections (deck, loadout, customisation) as card instances, made
/// from the collection's saved data and kept under the player so they last from scene to scene.
/// Save writes the instances' current data back to that saved data.
/// </summary>
public class PlayerCardSet
{
    private readonly CardSetData m_data;
    private readonly Transform m_parent;
    private readonly List<Card> m_cards = new List<Card>();

    public PlayerCardSet(CardSetData a_data, Transform a_parent)
    {
        m_data = a_data;
        m_parent = a_parent;

        foreach (CardData cardData in m_data.CardData)
        {
            // A card that the content no longer holds is left out.
            if (CardManager.Instance.GetCardById(cardData.Id) != null)
            {
                Keep(Card.Create(cardData, null, false));
            }
        }
    }

    public List<Card> Cards
    {
        get { return m_cards; }
    }

    /// <summary>
    /// The saved data this set reads from and saves to.
    /// </summary>
    public CardSetData Data
    {
        get { return m_data; }
    }

    /// <summary>
    /// Adds a new instance of a_cardPrefab; with a_save the saved data is brought up to date at
    /// once.
    /// </summary>
    public void AddCard(Card a_cardPrefab, bool a_save)
    {
        Keep(Card.Create(a_cardPrefab, null, false));
        if (a_save)
        {
            Save();
        }
    }

    /// <summary>
    /// Takes a_card out of the set and destroys it.
    /// </summary>
    public void RemoveCard(Card a_card)
    {
        if (m_cards.Remove(a_card))
        {
            Object.Destroy(a_card.gameObject);
        }
    }

    public void Save()
    {
        List<CardData> cardData = new List<CardData>();
        foreach (Card card in m_cards)
        {
            cardData.Add(card.Save());
        }
        m_data.CardData = cardData;
    }

    /// <summary>
    /// Destroys every instance of the set, when the set is replaced.
    /// </summary>
    public void Clear()
    {
        foreach (Card card in m_cards)
        {
            Object.Destroy(card.gameObject);
        }
        m_cards.Clear();
    }

    private void Keep(Card a_card)
    {
        a_card.transform.SetParent(m_parent, false);
        m_cards.Add(a_card);
    }
}
