/*
 * Writes an equipment card's required fame to the int variable and ends at once; other cards leave
 * it unchanged.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("✫ Blackboard/Card")]
public class PutEquipmentFameReqInBB : ActionTaskCard
{
    [SerializeField, HideInInspector, RequiredField]
    public BBParameter<int> m_value = new BBParameter<int>();

    protected override void OnExecute()
    {
        EquipmentCard equipmentCard = Card as EquipmentCard;
        if (equipmentCard != null)
        {
            m_value.value = equipmentCard.RequiredFame;
        }

        EndAction();
    }
}
