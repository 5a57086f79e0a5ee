/*
 * Yields every card in the default container for the given card type, last index first, nothing
 * when that container is null, and returns the same container as backup.
 */
using System.Collections.Generic;
using UnityEngine;

public class GetCardSourceDefault: GetCardSource
{
    public override bool IncludeTransientCards => false;

    public override IEnumerable<Card> GetSourceCards(CardType a_cardType)
    {
        CardContainer container = DeckManager.Instance.GetDefaultContainer(a_cardType);

        if (container != null)
        {
            // Counting down from Count - 1 lets a consumer remove the card just yielded without
            // skipping the lower indices still to visit.
            for (int i = container.Cards.Count - 1; i >= 0; i--)
            {
                Card card = container.Cards[i];
                
                yield return card;
            }
        }
    }
    public override CardContainer GetBackupContainer(CardType a_cardType)
    {
        return DeckManager.Instance.GetDefaultContainer(a_cardType);
    }
}
