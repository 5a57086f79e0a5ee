using System.Collections.Generic;
using NodeCanvas.Framework;

/// <summary>
/// Base node for evaluating task conditions in the tree
/// </summary>
public abstract class ConditionNode : ETNode, ITaskHolder
{
	#region Public Properties

	public abstract List<ConditionTask> Conditions { get; }

	#endregion

	#region Node Methods

	public override int maxOutConnections
	{
		// -1 allows any number of outgoing connections.
		get { return -1; }
	}

	#endregion

	#region Public Methods

	protected virtual void OnConditionSuccess(int a_index)
	{
		this.status = NodeCanvas.Status.Success;
		// a_index can be -1 when no condition passed.
		this.EncounterTree.Continue(a_index);
	}

	/// <summary>
	/// Returns the connection index that is valid given the condition checks of the graph.
	/// Returns -1 if a valid condition was not found.
	/// </summary>
	public int GetOutConnectionIndex(Agent a_agent, IBlackboard a_blackboard, List<IBlackboard> a_nestedBlackboards)
	{
		for (int i = 0; i < this.outConnections.Count; ++i)
		{
			if (i < this.Conditions.Count)	// Just being safe!
			{
				// A null condition passes, so it acts as a default branch. Conditions [false,
				// null, true] give index 1. Connections beyond the condition list are never
				// chosen.
				if (this.Conditions[i] == null || this.Conditions[i].CheckCondition(a_agent, a_blackboard, a_nestedBlackboards))
				{
					return i;
				}
			}
		}

		return -1;
	}

	/// <summary>
	/// Accessor to task list
	/// </summary>
	public virtual IEnumerable<Task> Tasks
	{
		get
		{
			foreach (var condition in Conditions)
			{
				yield return condition;
			}
		}
	}

	#endregion
}
