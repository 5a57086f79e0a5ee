/*
 * Writes the weapon damage of the action's equipment card, rounded to a whole number, into
 * whichever of the int and float blackboard parameters is bound. When m_original is true, the
 * damage comes from the card's underlying WeaponRef instead of the card's WeaponDamage. A
 * non-equipment card, or an original that is not a WeaponRef, writes 0.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("✫ Blackboard/Card")]
public class PutWeaponDamageInBB : ActionTaskCard
{
    [SerializeField]
    [HideInInspector]
    public BBParameter<int> m_value = new BBParameter<int>();

    [SerializeField]
    [HideInInspector]
    public BBParameter<float> m_floatValue = new BBParameter<float>();

    [SerializeField]
    [HideInInspector]
    public BBParameter<bool> m_original = new BBParameter<bool>();

    protected override string info
    {
        get
        {
            string str = string.Format("Store Damage Value of {0}", agentInfo);
            if (!m_value.isNone && !m_value.isNull)
            {
                str += "\n Int " + m_value;
            }

            if (!m_floatValue.isNone && !m_floatValue.isNull)
            {
                str += "\n Float " + m_floatValue;
            }

            return str;
        }
    }

    protected override void OnExecute()
    {
        int val = 0;
        EquipmentCard equipment = Card as EquipmentCard;
        if (equipment != null)
        {
            if (m_original.value)
            {
                WeaponRef weapon = equipment.Equipment as WeaponRef;
                // Mathf.Round sends halves to the even neighbour, so 2.5 becomes 2 and 3.5 becomes
                // 4.
                val = !(weapon != null) ? 0 : (int) Mathf.Round(weapon.Damage);
            }
            else
            {
                val = (int) Mathf.Round(equipment.WeaponDamage);
            }
        }

        if (!m_value.isNone && !m_value.isNull) { m_value.value = val; }
        // The float parameter receives the already rounded int, so fractional damage is lost there
        // as well.
        if (!m_floatValue.isNone && !m_floatValue.isNull) { m_floatValue.value = val; }

        EndAction();
    }
}
