/*
 * Reads an equipment card's defence value, rounds it to an int and writes it to whichever of the
 * int and float variables are bound and non-null. Either, both or neither may be written. With
 * m_original true the value comes from the equipment's DefenceEquipmentRef, or 0 if it is not one.
 * Otherwise it is the card's current DefenceValue, and cards that are not equipment give 0.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("✫ Blackboard/Card")]
public class PutDefenceValueInBB : ActionTaskCard
{
    [SerializeField, HideInInspector]
    public BBParameter<int> m_value = new BBParameter<int>();
    [SerializeField, HideInInspector]
    public BBParameter<float> m_floatValue = new BBParameter<float>();
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_original = new BBParameter<bool>();

    /// <summary>
    /// The editor summary names only the outputs that are bound, one per line.
    /// </summary>
    protected override string info
    {
        get
        {
            string infoString = string.Format("Store Defence Value of {0}", agentInfo);

            if (!m_value.isNone && !m_value.isNull)
            {
                infoString += "\n Int " + m_value;
            }

            if (!m_floatValue.isNone && !m_floatValue.isNull)
            {
                infoString += "\n Float " + m_floatValue;
            }

            return infoString;
        }
    }

    protected override void OnExecute()
    {
        int defenceValue = 0;
        EquipmentCard equipmentCard = Card as EquipmentCard;
        if (equipmentCard != null)
        {
            if(m_original.value == true)
            {
                DefenceEquipmentRef defence = equipmentCard.Equipment as DefenceEquipmentRef;
                // Mathf.RoundToInt rounds halves to the even neighbour, so 2.5 gives 2 and 3.5
                // gives 4.
                defenceValue = defence == null ? 0 : Mathf.RoundToInt(defence.DefenceValue);
            }
            else
            {
                defenceValue = Mathf.RoundToInt(equipmentCard.DefenceValue);
            }
        }

        if (!m_value.isNone && !m_value.isNull)
        {
            m_value.value = defenceValue;
        }

        if (!m_floatValue.isNone && !m_floatValue.isNull)
        {
            // The float output gets the rounded int, so a defence of 4.6 is stored as 5.0, not
            // 4.6.
            m_floatValue.value = defenceValue;
        }

        EndAction();
    }
}
