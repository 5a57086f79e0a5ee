/*
 * Shows an equipment card's ability cooldown in a counter label, and leaves the label unchanged
 * for every other card type.
 */
using UnityEngine;

public class CardInfoAbilityCooldown : CardInfoComponent
{
    [SerializeField]
    private UILabel m_counter = null;

    public override void SetCard(Card a_card, CardInfoPanel a_cardInfoPanel)
    {
        var card = a_card as EquipmentCard;
        if (card != null)
        {
            m_counter.text = card.AbilityCooldown.ToString();
        }
    }
}
