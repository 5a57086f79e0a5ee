/*
 * Applies a rarity override to the task's card and refreshes its rarity look, optionally with a
 * sting, then ends at once.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Override Card Rarity")]
[Category("Card")]
public class OverrideCardRarityTask : ActionTaskCard
{
    [SerializeField]
    [HideInInspector]
    public CardRarity m_rarity = CardRarity.Common;

    [SerializeField]
    [HideInInspector]
    public BBParameter<bool> m_triggerSting = new BBParameter<bool>();

    [SerializeField]
    [HideInInspector]
    public bool m_resetOnDiscard = true;

    protected override string info
    {
        get
        {
            // Falls back to the word Card when no override agent is set.
            string agentName = "Card";
            if (OverrideAgent != null)
            {
                agentName = OverrideAgent.ToString();
            }
            return string.Format("Override {0} Rarity", agentName);
        }
    }

    protected override void OnExecute()
    {
        Card card = Card;
        // A null card skips the override, but the action still ends.
        if (card != null)
        {
            // m_resetOnDiscard is passed through to decide whether the override lasts past a
            // discard.
            Card.OverrideRarity(card, m_rarity, m_resetOnDiscard);
            card.UpdateRarityAppearance(m_triggerSting.value);
        }

        EndAction();
    }
}
