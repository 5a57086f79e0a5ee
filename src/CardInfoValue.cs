/*
 * Writes a purchasable card's gold value into a label; for any other card the label keeps whatever
 * text it already had.
 */
using UnityEngine;

public class CardInfoValue : CardInfoComponent
{
    [SerializeField]
    private UILabel m_value;

    public override void SetCard(Card a_card, CardInfoPanel a_cardInfoPanel)
    {
        IPurchasable iapCard = a_card as IPurchasable;
        if (iapCard != null)
        {
            m_value.text = (iapCard.Value(ShopState.ShopCurrency.Gold)).ToString();
        }
    }
}
