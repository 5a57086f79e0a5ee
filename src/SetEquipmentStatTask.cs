/*
 * Overwrites the count of one equipment stat for the agent card, found by stat type and the card
 * data's id.
 */
using UnityEngine;

using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("Equipment")]
[Name("Set Equipment Stat")]
public class SetEquipmentStatTask : ActionTaskCard
{
    /// <summary>
    /// A plain serialized value rather than a BBParameter, so it cannot be bound to a blackboard
    /// variable.
    /// </summary>
    [SerializeField, HideInInspector] public EquipmentCard.EquipmentStatType m_equipmentStatType;
    [SerializeField, HideInInspector] public BBParameter< int > m_value = new BBParameter< int >();

    protected override void OnExecute ()
    {
        // A card that is not an EquipmentCard is skipped and the action simply ends.
        EquipmentCard equipCard = Card as EquipmentCard;
        if( equipCard != null )
        {
            var data = EquipmentStats.Instance.GetDataForCard( m_equipmentStatType, equipCard.CardData.Id );
            data.Count = m_value.value;
        }
        EndAction();
    }
}
