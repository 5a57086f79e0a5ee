/*
 * Adds m_value to the ability attack counter of the task's card, but only for an EquipmentCard in
 * the Weapon category. Any other card is left unchanged, and the action always ends at once.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using static Equipment;

[Category("Card")]
[Name("Modify Ability Attack Counter (Int)")]
public class ModifyAbilityAttackCounter : ActionTaskCard
{
    [BlackboardOnly]
    public BBParameter<int>  m_value = new BBParameter<int>();

    protected override string info
    {
        get
        {
            return string.Format("Modify {0} Ability Attack Counter += {1}", this.agentInfo, this.m_value);
        }
    }

    protected override void OnExecute()
    {
        EquipmentCard card = Card as EquipmentCard;

        if (card != null)
        {
            if (card.EquipmentCategory == EquipmentType.Weapon)
            {
                // A null parameter counts as 0, and a negative value lowers the counter, e.g. 3
                // with -1 gives 2.
                int value = this.m_value == null ? 0 : this.m_value.value;
                card.AbilityAttackCounter += value;
            }
        }
        EndAction();
    }
}
