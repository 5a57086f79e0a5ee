/*
 * Sets the state of a channel's current objective, with the channel taken from a literal or the
 * blackboard and the state fixed in the task.
 */
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// This sets the state of an objective.
/// </summary>
[Category("Challenge/Objectives")]
[Name("Set Objective State")]
public class SetObjectiveStateTask : ActionTask
{
    [SerializeField]
    [HideInInspector]
    public ObjectiveChannel.Objective.StateType m_state;

    [SerializeField]
    [HideInInspector]
    public BBParameter<ObjectiveChannel> m_channel = new BBParameter<ObjectiveChannel>();

    protected override string info
    {
        get
        {
            return "Objective: Set " + m_channel + " to " + m_state;
        }
    }

    protected override void OnExecute()
    {
        // The task changes nothing if either the channel or its current objective is null. It
        // still ends the action, so the graph does not stall.
        if (m_channel.value != null)
        {
            // Only the objective that is current when the task runs is affected.
            var objective = m_channel.value.CurrentObjective;
            if (objective != null)
            {
                objective.SetState(m_state);
            }
        }
        EndAction();
    }
}
