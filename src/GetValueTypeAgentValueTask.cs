using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// Generic base for tasks that copy a ValueTypeAgent&lt;T&gt;'s current value into a blackboard
/// parameter. If the agent is missing, the target keeps its old value and the task still ends.
/// </summary>
public abstract class GetValueTypeAgentValueTask<T> : ActionTask<ValueTypeAgent<T>>
{
	[SerializeField, HideInInspector]
	public BBParameter<T> m_target = new BBParameter<T>();

	protected override string info
	{
		get { return string.Format("Store {0} value in {1}", agentInfo, m_target); }
	}

	protected override void OnExecute()
	{
		base.OnExecute();
		ValueTypeAgent<T> valueTypeAgent = agentObject;
		if (valueTypeAgent != null)
		{
			m_target.value = valueTypeAgent.Get();
		}
		EndAction();
	}
}
