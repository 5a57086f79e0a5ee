/*
 * Walks DeckManager's single RewardDeck from last index to first and yields only the cards whose
 * CardType matches. The RewardDeck is not looked up by type, which is why the filter is needed. It
 * has no backup container.
 */
using System.Collections.Generic;
using UnityEngine;

public class GetCardSourceReward : GetCardSource
{
    public override bool IncludeTransientCards => true;
    public override IEnumerable<Card> GetSourceCards(CardType a_cardType)
    {
        CardContainer container = DeckManager.Instance.RewardDeck;

        if (container != null)
        {
            for (int i = container.Cards.Count - 1; i >= 0; i--)
            {
                Card card = container.Cards[i];

                if (card.CardType == a_cardType)
                    yield return card;
            }
        }
    }

    public override CardContainer GetBackupContainer(CardType a_cardType)
    {
        return null;
    }
}
