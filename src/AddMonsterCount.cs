/*
 * Action that adds the current card's Count to an integer blackboard variable when the card is a
 * MonsterCard or, failing that, a CompanionCard; any other card, or an unset variable, leaves the
 * value alone.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;


[Category("Card/Monster")]
public class AddMonsterCount : ActionTaskCard
{
    [SerializeField, HideInInspector]
    public BBParameter<int> m_value = new BBParameter<int>();

    // Task overrides

    protected override void OnExecute()
    {
        Card card = Card;
        
        MonsterCard monsterCard = card as MonsterCard;
        if (monsterCard != null)
        {
            // The variable accumulates: a value of 2 and a Count of 3 give 5.
            if (m_value != null && !m_value.isNone)
                m_value.value += monsterCard.Count;
        }
        else
        {
            CompanionCard companionCard = card as CompanionCard;
            if (companionCard != null && m_value != null && !m_value.isNone)
                m_value.value += companionCard.Count;
        }

        EndAction();
    }
}
