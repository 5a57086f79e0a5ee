/*
 * Yields the discard deck's cards for a card type from last index to first, or nothing when that
 * deck is null, and returns the same discard deck as the backup container.
 */
using System.Collections.Generic;
using UnityEngine;

public class GetCardSourceDiscard : GetCardSource
{
    public override bool IncludeTransientCards => false;

    public override IEnumerable<Card> GetSourceCards(CardType a_cardType)
    {
        CardContainer container = DeckManager.Instance.GetDiscardDeck(a_cardType);

        if (container != null)
        {
            for (int i = container.Cards.Count - 1; i >= 0; i--)
            {
                Card card = container.Cards[i];

                yield return card;
            }
        }
    }
    public override CardContainer GetBackupContainer(CardType a_cardType)
    {
        return DeckManager.Instance.GetDiscardDeck(a_cardType);
    }
}
