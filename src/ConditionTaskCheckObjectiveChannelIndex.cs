/*
 * Blackboard condition comparing the Index of an ObjectiveChannel parameter against an integer
 * parameter, using the chosen comparison; the editor info shows that comparison.
 */
using System;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;
using UnityEngine;

[Category("✫ Blackboard")]
[Name("Check Objective Channel Index")]
public class ConditionTaskCheckObjectiveChannelIndex : ConditionTask
{
    #region Parameters

    /// <summary>
    /// Only EqualTo and the four ordering comparisons are handled; any other CompareMethod value
    /// reaches the default branch and throws.
    /// </summary>
    [SerializeField, HideInInspector]
    public CompareMethod m_checkType;
    [SerializeField, HideInInspector]
    public BBParameter<ObjectiveChannel> m_channel = new BBParameter<ObjectiveChannel>();
    [SerializeField, HideInInspector]
    public BBParameter<int> m_index = new BBParameter<int>();

    #endregion

    #region NodeCanvas Framework Implementation

    /// <summary>
    /// Display info in NodeCanvas UI
    /// </summary>
    protected override string info { get { return m_channel + " " + OperationTools.GetCompareString(m_checkType) + " " + m_index; } }

    #endregion
    
    /// <summary>
    /// Gets called whenever we perform the check
    /// </summary>
    /// <returns></returns>
    protected override bool OnCheck()
    {
        switch (m_checkType)
        {
            case CompareMethod.EqualTo:
                // The channel index is on the left, e.g. GreaterThan with index 3 and value 2
                // returns true.
                return m_channel.value.Index == m_index.value;
            case CompareMethod.GreaterThan:
                return m_channel.value.Index > m_index.value;
            case CompareMethod.GreaterThanOrEqualTo:
                return m_channel.value.Index >= m_index.value;
            case CompareMethod.LessThan:
                return m_channel.value.Index < m_index.value;
            case CompareMethod.LessThanOrEqualTo:
                return m_channel.value.Index <= m_index.value;
            default:
                // An unhandled comparison throws instead of evaluating to false.
                throw new System.ArgumentOutOfRangeException();
        }
    }

}
