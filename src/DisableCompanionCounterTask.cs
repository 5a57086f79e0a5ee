/*
 * Adds or removes one disabled count on the resolved companion card, then ends the action; with no
 * card it just ends. During validation, a task with neither a card nor an override agent gets its
 * agent bound to the CompanionCard variable of the Card Table global blackboard.
 */
using System;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Disable Companion")]
[Category("Companions")]
public class DisableCompanionCounterTask : ActionTaskCompanionCard
{
    public enum OperationType
    {
        Add,
        Subtract
    }

    [SerializeField, HideInInspector]
    public OperationType m_operation;
    
    /// <summary>
    /// The label names the effect: Add shows as disabling the companion and Subtract as enabling
    /// it.
    /// </summary>
    protected override string info
    {
        get
        {
            switch (m_operation)
            {
                case OperationType.Add:
                    return "Disable Companion";
                case OperationType.Subtract:
                    return "Enable Companion";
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
            // Binding happens only when no override agent is set; its name is formed as the
            // blackboard name, a slash, then the variable name.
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
                    card.AddDisabledCounter();
                    break;
                case OperationType.Subtract:
                    card.SubtractDisabledCounter();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        EndAction();
    }
}
