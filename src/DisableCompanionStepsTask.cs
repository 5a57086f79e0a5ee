/*
 * Changes how many steps the resolved companion card stays disabled: Add increases DisabledSteps
 * by the blackboard value and Set replaces it, then the action ends. With no card the action just
 * ends. Validation binds the agent to the Card Table blackboard's CompanionCard variable when
 * neither a card nor an override agent is present.
 */
using System;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Disable Companion (Steps)")]
[Category("Companions")]
public class DisableCompanionStepsTask : ActionTaskCompanionCard
{
    public enum OperationType
    {
        Add,
        Set
    }

    [SerializeField, HideInInspector]
    public OperationType m_operation;
    
    [SerializeField, HideInInspector]
    public BBParameter<int> m_value = new BBParameter<int>();
    
    protected override string info
    {
        get
        {
            switch (m_operation)
            {
                case OperationType.Add:
                    return "Disable Companion for " + m_value + " additional steps";
                case OperationType.Set:
                    return "Set Companion Disabled Steps to " + m_value;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    protected override void OnValidate(ITaskSystem newOwnerSystem)
    {
        base.OnValidate(newOwnerSystem);
        
        if (Card == null)
        {
            // The agent name is built as the blackboard name, a slash and the variable name, only
            // when no override agent exists yet.
            if (OverrideAgent == null || OverrideAgent.isNull)
            {
                AgentIsOverride = true;

                OverrideAgent.useBlackboard = true;

                var blackboard = GlobalBlackboard.Find("Card Table");
                var variable = blackboard.GetVariable("CompanionCard", null);
                OverrideAgent.name = blackboard.name + "/" + variable.name;
            }
        }
    }

    protected override void OnExecute()
    {
        var card = Card;
        if (card != null)
        {
            switch (m_operation)
            {
                case OperationType.Add:
                    // Worked example: a card at 2 steps becomes 5 with Add and a value of 3, and
                    // becomes 3 with Set; the value is not clamped here.
                    card.DisabledSteps += m_value.value;
                    break;
                case OperationType.Set:
                    card.DisabledSteps = m_value.value;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        EndAction();
    }
}
