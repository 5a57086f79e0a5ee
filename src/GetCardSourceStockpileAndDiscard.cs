/*
 * Yields the stockpile deck's cards for a card type, last index first, and then the cards of that
 * stockpile's RefillContainer in the same order. Only the stockpile is returned as the backup
 * container.
 */
using System.Collections.Generic;
using UnityEngine;

public class GetCardSourceStockpileAndDiscard : GetCardSource
{
    public override bool IncludeTransientCards => false;
    public override IEnumerable<Card> GetSourceCards(CardType a_cardType)
    {
        CardContainer stockContainer = DeckManager.Instance.GetStockpileDeck(a_cardType);

        if (stockContainer != null)
        {
            for (int i = stockContainer.Cards.Count - 1; i >= 0; i--)
            {
                Card card = stockContainer.Cards[i];

                yield return card;
            }
        }

        // The second container comes from the stockpile itself, not from DeckManager. When the
        // stockpile is null, nothing is yielded from it.
        CardContainer refillContainer = stockContainer != null ? stockContainer.RefillContainer : null;
        if(refillContainer != null)
        {
            for (int i = refillContainer.Cards.Count - 1; i >= 0; i--)
            {
                Card card = refillContainer.Cards[i];

                yield return card;
            }
        }
    }
    public override CardContainer GetBackupContainer(CardType a_cardType)
    {
        return DeckManager.Instance.GetStockpileDeck(a_cardType);
    }
}
