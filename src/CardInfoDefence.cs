/*
 * Gives an equipment card's current and default defence as whole numbers, rounded down, so 4.7
 * becomes 4. Other cards give 0 for both.
 */
using UnityEngine;

public class CardInfoDefence : CardInfoStat
{
    public override int GetStat(Card a_card)
    {
        var card = a_card as EquipmentCard;
        if (card != null)
        {
            return Mathf.FloorToInt(card.DefenceValue);
        }

        return 0;
    }

    public override int? GetDefaultStat(Card a_card)
    {
        var card = a_card as EquipmentCard;
        if (card != null)
        {
            return Mathf.FloorToInt(card.DefaultDefenceValue);
        }

        return 0;
    }
}
