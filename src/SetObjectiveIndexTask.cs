/*
 * Moves an objective channel to a given index. Both the channel and the index can come from the
 * blackboard.
 */
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// This changes the objective index for a channel.
/// </summary>
[Category("Challenge/Objectives")]
[Name("Set Objective Index")]
public class SetObjectiveIndexTask : ActionTask
{
    [SerializeField]
    [HideInInspector]
    public BBParameter<ObjectiveChannel> m_channel = new BBParameter<ObjectiveChannel>();

    [SerializeField]
    [HideInInspector]
    public BBParameter<int> m_targetIndex = new BBParameter<int>();

    protected override string info
    {
        get
        {
            return "Objective: Set " + m_channel + " index to " + m_targetIndex;
        }
    }

    protected override void OnExecute()
    {
        // A missing channel skips the change but still ends the action, so the graph continues.
        if (m_channel.value != null)
        {
            // The index is passed without any range check here.
            m_channel.value.SetIndex(m_targetIndex.value);
        }
        EndAction();
    }
}
