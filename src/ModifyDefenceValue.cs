/*
 * Adds m_value to DefenceValue when the task's card is an EquipmentCard in the Armour, Helm,
 * Shield or Ring category. Other categories, and non-equipment cards, are left as they are, and
 * the action always ends immediately.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using static Equipment;

[Category("Card")]
public class ModifyDefenceValue : ActionTaskCard
{
    [BlackboardOnly]
    public BBParameter<int> m_value = new BBParameter<int>();

    protected override void OnExecute()
    {
        EquipmentCard card = Card as EquipmentCard;
        
        if (card != null)
        {
            if (card.EquipmentCategory == EquipmentType.Armour
                || card.EquipmentCategory == EquipmentType.Helm
                || card.EquipmentCategory == EquipmentType.Shield 
                || card.EquipmentCategory == EquipmentType.Ring)
            {
                // Null counts as 0, e.g. defence 4 with -1 becomes 3.
                int value = this.m_value == null ? 0 : this.m_value.value;
                card.DefenceValue += value;
            }
        }
        
        EndAction();
    }
}
