using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;
using UnityEngine;

/// <summary>
/// Checks if two string links share the same key
/// </summary>
[Category("✫ Blackboard")]
[Name("Check String Link")]
public class ConditionTaskCheckStringLink : ConditionTask
{
    #region Parameters

    [HideInInspector]
    public BBParameter<StringLink> m_valueA = new BBParameter<StringLink>();
    [HideInInspector]
    public BBParameter<StringLink> m_valueB = new BBParameter<StringLink>();

    #endregion

    #region NodeCanvas Framework Implementation

    /// <summary>
    /// Display info in NodeCanvas UI
    /// </summary>
    protected override string info { get { return m_valueA + " == " + m_valueB; } }

    #endregion

    /// <summary>
    /// Gets called whenever we perform the check
    /// </summary>
    /// <returns></returns>
    protected override bool OnCheck()
    {
        // Only the keys are compared.
        return m_valueA.value.Key == m_valueB.value.Key;
    }

    #region NodeCanvas.Task Implementation

    /// <summary>
    /// Gets called whenever the task validation is being called
    /// </summary>
    public override string Validate()
    {
        // Adds to the base errors. Each new error starts on an indented line when earlier text
        // exists.
        string error = base.Validate();

        // Flags a parameter that is missing, has no direct value, or is bound to no blackboard
        // variable.
        if(m_valueA == null || (!m_valueA.useBlackboard && m_valueA.value == null) || (m_valueA.useBlackboard && m_valueA.isNone))
        {
            error += (!string.IsNullOrEmpty(error)?"\n\t":string.Empty) + name + (node == null ? "" : "Node " + node.ID) + " ConditionTaskCheckStringLink m_valueA is null or isNone!";
        }

        if(m_valueB == null || (!m_valueB.useBlackboard && m_valueB.value == null) || (m_valueB.useBlackboard && m_valueB.isNone))
        {
            error += (!string.IsNullOrEmpty(error)?"\n\t":string.Empty) + name + (node == null ? "" : "Node " + node.ID) + " ConditionTaskCheckStringLink m_valueB is null or isNone!";
        }

        return error;
    }
    #endregion
}
