/*
 * Card condition that succeeds only for an equipment card whose DefenceValue compares as
 * configured against a float parameter. Any other card, or no card, fails. The same check type
 * selects the sentence shown in the editor.
 */
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;
using ParadoxNotion.Serialization;
using UnityEngine;

/// <summary>
/// Checks if equipment card's defence value is a certain condition
/// </summary>
[Name("Equipment Defence")]
[Category("Card")]
public class ConditionTaskEquipmentCardDefence : ConditionTaskCard
{
    ///----------------------------------------------------------------------------------------------

    public enum DefenceCheckType
    {
        Equal,
        LessThan,
        LessThanEqual,
        GreaterThan,
        GreaterThanEqual
    }

    #region Parameters

    /// <summary>
    /// Each check type maps to one branch in both OnCheck and info, so a new member needs a case in
    /// both or it throws NotSupportedException.
    /// </summary>
    [SerializeField, HideInInspector]
    public DefenceCheckType m_checkType;
    [SerializeField, HideInInspector]
    public BBParameter<float> m_value;

    #endregion

    #region NodeCanvas.Task Implementation

    /// <summary>
    /// Check the actual card value if it matches the target value
    /// </summary>
    protected override bool OnCheck()
    {
        // Card comes from the ConditionTaskCard base; a failed cast, including a null card,
        // returns false instead of throwing.
        EquipmentCard equipmentCard = Card as EquipmentCard;
        if (equipmentCard == null)
        {
            return false;
        }

        // The card's defence is on the left: LessThan with defence 2 and value 5 returns true.
        float value = equipmentCard.DefenceValue;
        switch (m_checkType)
        {
            case DefenceCheckType.Equal:
                // Equality is an exact floating-point comparison with no tolerance.
                return value == m_value.value;
            case DefenceCheckType.LessThan:
                return value < m_value.value;
            case DefenceCheckType.LessThanEqual:
                return value <= m_value.value;
            case DefenceCheckType.GreaterThan:
                return value > m_value.value;
            case DefenceCheckType.GreaterThanEqual:
                return value >= m_value.value;
            default:
                throw new System.NotSupportedException();
        }
    }

    #endregion

    #region NodeCanvas Framework Implementation

    /// <summary>
    /// Display information in nodecanvas
    /// </summary>
    protected override string info
    {
        get
        {
            switch (m_checkType)
            {
                case DefenceCheckType.Equal:
                    // Info reads the parameter's current value, so a blackboard-bound value shows
                    // whatever the blackboard holds when the node is drawn.
                    return "Equipment's defence value is equal to " + m_value.value;
                case DefenceCheckType.LessThan:
                    return "Equipment's defence value is less than " + m_value.value;
                case DefenceCheckType.LessThanEqual:
                    return "Equipment's defence value is less than or equal to " + m_value.value;
                case DefenceCheckType.GreaterThan:
                    return "Equipment's defence value is greater than " + m_value.value;
                case DefenceCheckType.GreaterThanEqual:
                    return "Equipment's defence value is greater than or equal to " + m_value.value;
                default:
                    throw new System.NotSupportedException();
            }
        }
    }

    #endregion
}
