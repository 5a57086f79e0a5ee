/*
 * Writes a weapon card's attack counter to an int blackboard variable and ends at once. With
 * m_original true it reads the target from the equipment's AbilityRef component, or 0 if there is
 * none. Otherwise it reads the card's current AbilityAttackCounter.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("✫ Blackboard/Card")]
public class PutAbilityAttackCounterInBB : ActionTaskCard
{
    [SerializeField, HideInInspector]
    public BBParameter<int> m_value = new BBParameter<int>();
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_original = new BBParameter<bool>();

    protected override void OnExecute()
    {
        int counter = 0;
        EquipmentCard equipmentCard = Card as EquipmentCard;
        if (equipmentCard != null && equipmentCard.EquipmentCategory == Equipment.EquipmentType.Weapon)
        {
            if(m_original.value == true)
            {
                AbilityRef ability = equipmentCard.Equipment.GetComponent<AbilityRef>();
                counter = ability == null ? 0 : ability.AttackCounterTarget;
            }
            else
            {
                counter = equipmentCard.AbilityAttackCounter;
            }
        }

        // A card that is not a weapon still writes 0 here, overwriting any earlier value.
        if (m_value != null)
        {
            m_value.value = counter;
        }

        EndAction();
    }
}
