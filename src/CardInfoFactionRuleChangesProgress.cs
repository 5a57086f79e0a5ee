/*
 * Labels an adventure card with its faction and the faction's rule-change session. The label stays
 * hidden for other cards and for the None faction.
 */
using UnityEngine;

public class CardInfoFactionRuleChangesProgress : CardInfoComponent
{
    [SerializeField]
    private UILabel m_label = null;

    [SerializeField]
    private StringLink m_text = null;

    public override void SetCard(Card a_card, CardInfoPanel a_cardInfoPanel)
    {
        m_label.enabled = false;

        var card = a_card as AdventureCard;
        if (card != null)
        {
            var faction = card.Faction;
            if (faction != CreatureType.None)
            {
                // The index is shifted to count from one. A result of 0 displays as 1, and -1
                // leaves the label hidden.
                var index = FactionRuleChanges.Instance.GetSessionIndex(faction) + 1;
                if (index > 0)
                {
                    m_label.enabled = true;
                    UIUtils.SetLabelText(m_label, m_text, faction, index);
                }
            }
        }
    }
}
