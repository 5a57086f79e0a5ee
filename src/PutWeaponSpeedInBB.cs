/*
 * Writes the weapon speed of the action's equipment card, rounded to an int, into a blackboard
 * parameter. With m_original set, the speed comes from the underlying WeaponRef; a non-equipment
 * card or a non-weapon original gives 0. Halves round to even, so 1.5 and 2.5 both become 2.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("✫ Blackboard/Card")]
public class PutWeaponSpeedInBB : ActionTaskCard
{
    [SerializeField]
    [HideInInspector]
    public BBParameter<int> m_value = new BBParameter<int>();

    [SerializeField]
    [HideInInspector]
    public BBParameter<bool> m_original = new BBParameter<bool>();

    protected override void OnExecute()
    {
        int val = 0;
        EquipmentCard equipment = Card as EquipmentCard;
        if (equipment != null)
        {
            if (m_original.value)
            {
                WeaponRef weapon = equipment.Equipment as WeaponRef;
                val = !(weapon != null) ? 0 : (int) Mathf.Round(weapon.Speed);
            }
            else
            {
                val = (int) Mathf.Round(equipment.WeaponSpeed);
            }
        }

        if (m_value != null) { m_value.value = val; }
        EndAction();
    }
}
