using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Abstract source that cards can be fetched from.
/// </summary>
public abstract class GetCardSource : MonoBehaviour
{
    /// <summary>
    /// If the cards instantiated on demand from blocks should be included in returned sources
    /// Card.Save.InstantiatedOnDemand should be set to false for this
    /// </summary>
    public abstract bool IncludeTransientCards { get; }

    /// <summary>
    /// If a fallback to a card set should be allowed (some cases where it should not)
    /// </summary>
    public virtual bool AllowFallback
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// A cached card list
    /// </summary>
    private List<Card> m_cachedCardList = null;

    /// <summary>
    /// When a cache exists, the source is not read again, and an empty cache goes straight to the
    /// fallback if a_useFallback is true. Otherwise returns the first source card that passes
    /// CheckCard, or null when nothing is found.
    /// </summary>
    public static Card GetCard(GetCardSource a_source, CardType a_cardType, System.Func<Card, bool> a_conditions, bool a_useFallback)
    {
        // If we have a cached list - use it
        if (a_source.m_cachedCardList != null)
        {
            // Cached cards were filtered when cached, so a_conditions is not applied again here.
            Card cachedCard = a_source.GetNextCachedCard();
            if (cachedCard != null)
            {
                return cachedCard;
            }
        }
        // Get the card from the source
        else
        {
            IEnumerable<Card> cards = a_source.GetSourceCards(a_cardType);
            foreach (Card card in cards)
            {
                if (CheckCard(a_source, card, a_conditions))
                {
                    return card;
                }
            }
        }

        if (a_useFallback)
        {
            Card card = GetFallbackCard(a_source, a_cardType, a_conditions);
            if (card != null)
            {
                return card;
            }
        }

        return null;
    }

    private static bool CheckCard(GetCardSource a_source, Card a_card, System.Func<Card, bool> a_conditions)
    {
        if (!a_source.IncludeTransientCards)
        {
            // Fallback cards are marked InstantiatedOnDemand, so sources that exclude transient
            // cards never return them.
            if (a_card.CardData.InstantiatedOnDemand)
            {
                return false;
            }
        }
        if (a_conditions != null && !a_conditions(a_card))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Builds a new card by copying a random match from the challenge's fallback sets, or from the
    /// default set when the challenge lists none. Returns null with no challenge, no match, or no
    /// backup container.
    /// </summary>
    private static Card GetFallbackCard(GetCardSource a_source, CardType a_cardType, System.Func<Card, bool> a_conditions)
    {
        List<Card> cards = new List<Card>();
        Challenge challenge = Challenge.Instance;
        if (challenge != null)
        {
            List<CardSet> cardSets = new List<CardSet>();
            foreach (CardSet cardSet in challenge.FallbackCardSets)
            {
                cardSets.Add(cardSet);
            }

            if (cardSets.Count == 0)
            {
                cardSets.Add(ChallengeManager.Instance.DefaultFallbackCardSet);
            }

            // Find all cards in fallback card sets
            for (int i = 0; i < cardSets.Count; i++)
            {
                CardSet cardSet = cardSets[i];
                List<Card> cardSetCards = cardSet.Cards;
                foreach (Card card in cardSetCards)
                {
                    // Hidden cards are never chosen, and InstantiatedOnDemand is not checked here.
                    if (!card.CardData.Hidden && (a_conditions == null || a_conditions(card)))
                    {
                        cards.Add(card);
                    }
                }
            }

            // Create a card at random
            if (cards.Count > 0)
            {
                // The int overload of Range excludes its upper bound, so with 3 matches the index
                // is 0, 1 or 2.
                Card card = cards[UnityEngine.Random.Range(0, cards.Count)];
                // The saved data gets a fresh Guid below, so the built card does not share the
                // template's InstanceId.
                Fentera.Data.CardData data = card.Save();

                // Make the id new and unique
                data.InstanceId = System.Guid.NewGuid().ToString();
                // This lets CheckCard leave the built card out of sources that do not take
                // transient cards.
                data.InstantiatedOnDemand = true;
                CardContainer container = a_source.GetBackupContainer(a_cardType);
                if (container != null)
                {
                    Card builtCard = Card.Create(data, container, true);
                    Debug.Log("Built " + builtCard + " from card set (fallback)");
                    return builtCard;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Cache a card list to use
    /// </summary>
    /// <param name="a_source">Source to cache from</param>
    /// <param name="a_cardType">Card type</param>
    /// <param name="a_conditions">Conditions</param>
    public void CacheCardList(GetCardSource a_source, CardType a_cardType, System.Func<Card, bool> a_conditions)
    {
        // The cache is stored on this object but filled from a_source. GetCard only reads the
        // cache of the source it is given.
        m_cachedCardList = new List<Card>();
        IEnumerable<Card> cards = a_source.GetSourceCards(a_cardType);
        foreach (Card card in cards)
        {
            if (CheckCard(a_source, card, a_conditions))
            {
                m_cachedCardList.Add(card);
            }
        }
    }

    /// <summary>
    /// Clear out the cached list
    /// </summary>
    public void ClearCachedCardList()
    {
        // After clearing, GetCard reads the source directly again.
        m_cachedCardList = null;
    }

    /// <summary>
    /// Get the next cached card
    /// </summary>
    /// <returns>Next card to use, null if nothing to use</returns>
    private Card GetNextCachedCard()
    {
        // Takes cards from the front, so they come out in source order and each only once.
        if (m_cachedCardList.Count > 0)
        {
            Card card = m_cachedCardList[0];
            m_cachedCardList.RemoveAt(0);
            return card;
        }

        // null means use an alternative method
        return null;
    }

    /// <summary>
    /// The list of source cards (required for all implementations
    /// </summary>
    /// <param name="a_cardType">Type of card</param>
    /// <returns>Enumerator of available cards</returns>
    public abstract IEnumerable<Card> GetSourceCards(CardType a_cardType);

    /// <summary>
    /// The backup container for the implementation
    /// </summary>
    public abstract CardContainer GetBackupContainer(CardType a_cardType);
}
