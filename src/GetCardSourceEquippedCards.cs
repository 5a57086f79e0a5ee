/*
 * Yields cards of the requested type from four lists on DeckManager, in this order: EquipmentDeck,
 * BattleHandPanel, EquippedUtilityCardListPanel, then SideBarTrialSheetPanel. It turns
 * IncludeTransientCards on and AllowFallback off, and gives no backup container.
 */
using System.Collections.Generic;

public class GetCardSourceEquippedCards : GetCardSource
{
    public override bool IncludeTransientCards => true;
    public override bool AllowFallback => false;

    public override IEnumerable<Card> GetSourceCards(CardType a_cardType)
    {
        DeckManager dm = DeckManager.Instance;

        // GetEquippedReadono takes no card type, so each list is filtered here by comparing
        // CardType.
        foreach(var item in dm.EquipmentDeck.GetEquippedReadono())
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

    /// <summary>
    /// Null means this source has no container to fall back on.
    /// </summary>
    public override CardContainer GetBackupContainer(CardType a_cardType)
    {
        return null;
    }
}
