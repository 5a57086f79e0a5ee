/*
 * Adds m_value to the bash counter of the task's card, only for an EquipmentCard in the Armour
 * category. Anything else is ignored, and the action ends at once.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using static Equipment;

[Category("Card")]
[Name("Modify Bash Counter (Int)")]
public class ModifyBashCounter : ActionTaskCard
{
    [BlackboardOnly]
    public BBParameter<int>  m_value = new BBParameter<int>();

    protected override string info
    {
        get
        {
            return string.Format("Modify {0} Bash Counter += {1}", this.agentInfo, this.m_value);
        }
    }

    protected override void OnExecute()
    {
        EquipmentCard card = Card as EquipmentCard;

        if (card != null)
        {
            if (card.EquipmentCategory == EquipmentType.Armour)
            {
                // Null counts as 0, and a value of -2 on a counter of 5 leaves 3.
                int value = this.m_value == null ? 0 : this.m_value.value;
                card.BashCounter += value;
            }
        }
        EndAction();
    }
}
