/*
 * Writes an equipment card's category to the variable and ends at once; for cards that are not
 * equipment the variable keeps its old value.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("✫ Blackboard/Card")]
public class PutEquipmentTypeInBB : ActionTaskCard
{
    [SerializeField, HideInInspector, RequiredField]
    public BBParameter<Equipment.EquipmentType> m_value = new BBParameter<Equipment.EquipmentType>();

    protected override void OnExecute()
    {
        EquipmentCard equipmentCard = Card as EquipmentCard;
        if (equipmentCard != null)
        {
            m_value.value = equipmentCard.EquipmentCategory;
        }

        EndAction();
    }
}
