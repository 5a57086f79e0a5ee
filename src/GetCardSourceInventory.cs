/*
 * Yields cards of the requested type from the same four DeckManager lists, and in the same order,
 * as GetCardSourceEquippedCards: EquipmentDeck, BattleHandPanel, EquippedUtilityCardListPanel,
 * then SideBarTrialSheetPanel. It also sets IncludeTransientCards to true and AllowFallback to
 * false, and its backup container is null.
 */
using System.Collections.Generic;
using UnityEngine;

public class GetCardSourceInventory : GetCardSource
{
    public override bool IncludeTransientCards => true;
    public override bool AllowFallback => false;

    public override IEnumerable<Card> GetSourceCards(CardType a_cardType)
    {
        DeckManager dm = DeckManager.Instance;

        // The lists are not fetched per type, so the CardType check is what restricts the results.
        foreach (var item in dm.EquipmentDeck.GetEquippedReadono())
        {
            if (item.CardType == a_cardType)
            {
                yield return item;
            }
        }

        foreach (var item in dm.BattleHandPanel.GetEquippedReadono())
        {
            if (item.CardType == a_cardType)
            {
                yield return item;
            }
        }

        foreach (var item in dm.EquippedUtilityCardListPanel.GetEquippedReadono())
        {
            if (item.CardType == a_cardType)
            {
                yield return item;
            }
        }

        foreach (var item in DeckManager.Instance.SideBarTrialSheetPanel.GetEquippedReadono())
        {
            if (item.CardType == a_cardType)
            {
                yield return item;
            }
        }
    }

    public override CardContainer GetBackupContainer(CardType a_cardType)
    {
        return null;
    }
}
