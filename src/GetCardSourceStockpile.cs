using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Yields every card in the stockpile deck for the given type, last index first, nothing when that
/// deck is null, and returns the same stockpile as backup.
/// </summary>
public class GetCardSourceStockpile : GetCardSource
{
    public override bool IncludeTransientCards => false;

    public override IEnumerable<Card> GetSourceCards(CardType a_cardType)
    {
        CardContainer container = DeckManager.Instance.GetStockpileDeck(a_cardType);

        if (container != null)
        {
            // Counting down lets a consumer remove the card just yielded without disturbing the
            // lower indices still to come.
            for (int i = container.Cards.Count - 1; i >= 0; i--)
            {
                Card card = container.Cards[i];

                yield return card;
            }
        }   
    }
    public override CardContainer GetBackupContainer(CardType a_cardType)
    {
        return DeckManager.Instance.GetStockpileDeck(a_cardType);
    }
}
