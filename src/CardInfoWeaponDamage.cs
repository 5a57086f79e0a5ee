/*
 * Shows an equipment card's weapon damage rounded down to a whole number, and hides itself
 * whenever that number is zero, which includes every non-equipment card.
 */
using UnityEngine;

public class CardInfoWeaponDamage : CardInfoStat
{      
    public override void SetCard(Card a_card, CardInfoPanel a_cardInfoPanel)
    {
        base.SetCard(a_card, a_cardInfoPanel);

        // Checked after base.SetCard has filled the stat; a weapon damage of 0.7 floors to 0 and
        // hides the component.
        bool isVisible = GetStat(a_card) != 0;

        gameObject.SetActive(isVisible);
    }

    public override int GetStat(Card a_card)
    {
        EquipmentCard hero = a_card as EquipmentCard;
        if (hero != null)
        {
            return Mathf.FloorToInt(hero.WeaponDamage);
        }
        return 0;

    }

    public override int? GetDefaultStat(Card a_card)
    {
        EquipmentCard hero = a_card as EquipmentCard;
        if (hero != null)
        {
            return Mathf.FloorToInt(hero.DefaultWeaponDamage);
        }
        // Non-equipment cards report a default of 0 rather than null.
        return 0;

    }
}
