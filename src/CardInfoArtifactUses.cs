/*
 * Shows an equipment card's artifact uses as either a count or an infinity icon, and picks the
 * matching background sprite.
 */
using UnityEngine;

public class CardInfoArtifactUses : CardInfoComponent
{
    [SerializeField]
    private UISprite m_bgSprite = null;

    [SerializeField]
    private UILabel m_counter = null;

    [SerializeField]
    private UISprite m_infiniteSprite = null;

    [SerializeField]
    private string m_defaultSpriteName = "gui_icon_stat_charge";

    [SerializeField]
    private string m_rechargeSpriteName = "gui_icon_stat_charge_recharge";

    public override void SetCard(Card a_card, CardInfoPanel a_cardInfoPanel)
    {
        var card = a_card as EquipmentCard;
        if (card != null)
        {
            // A quantity of -1 means unlimited. The counter hides, the infinity icon shows, and
            // the background uses the recharge sprite.
            if (card.ArtifactQuantity == -1)
            {
                m_counter.gameObject.SetActive(false);
                m_infiniteSprite.gameObject.SetActive(true);
                m_bgSprite.spriteName = m_rechargeSpriteName;
            }
            else
            {
                m_counter.text = card.ArtifactQuantity.ToString();
                m_counter.gameObject.SetActive(true);
                m_infiniteSprite.gameObject.SetActive(false);
                m_bgSprite.spriteName = m_defaultSpriteName;
            }

            // Per-combat quantities also switch the background to the recharge sprite even when a
            // count is shown. For example, 3 uses per combat shows "3" on the recharge background.
            if (m_bgSprite != null && card.ArtifactQuantityAppliesPerCombat)
            {
                m_bgSprite.spriteName = m_rechargeSpriteName;
            }
        }
    }
}
