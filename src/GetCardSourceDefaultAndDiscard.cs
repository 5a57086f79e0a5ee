/*
 * Yields the default container's cards for a card type, last index first, then the discard deck's
 * cards in the same order. Either container may be null and is then skipped. Only the default
 * container is returned as the backup.
 */
using System.Collections.Generic;
using UnityEngine;

public class GetCardSourceDefaultAndDiscard : GetCardSource
{
    public override bool IncludeTransientCards => false;
    public override IEnumerable<Card> GetSourceCards(CardType a_cardType)
    {
        CardContainer container = DeckManager.Instance.GetDefaultContainer(a_cardType);

        if (container != null)
        {
            for (int i = container.Cards.Count - 1; i >= 0; i--)
            {
                Card card = container.Cards[i];

                yield return card;
            }
        }

        // Iteration is lazy, so the discard deck is looked up only after every default card has
        // been consumed.
        CardContainer discardContainer = DeckManager.Instance.GetDiscardDeck(a_cardType);
        if (discardContainer != null)
        {
            for (int i = discardContainer.Cards.Count - 1; i >= 0; i--)
            {
                Card card = discardContainer.Cards[i];
                yield return card;
            }
        }
    }
    public override CardContainer GetBackupContainer(CardType a_cardType)
    {
        return DeckManager.Instance.GetDefaultContainer(a_cardType);
    }
}
