/*
 * Compares the context controller's WraithDrain with m_value, inclusively in either direction;
 * e.g. with the defaults LessThanEqual and 0, a drain of 0 passes and 1 fails. A missing
 * controller fails.
 */
using UnityEngine;

//================================================================================

public class ConditionWraithDrain : Condition
{
	public enum TimerCheckType
	{
		LessThanEqual,
		GreaterThanEqual
	}
	
	[SerializeField]
	private BehaviourUtils.Context m_context;
	[SerializeField]
	private TimerCheckType m_timerCheckType = TimerCheckType.LessThanEqual;
	[SerializeField]
	private int m_value = 0;
	
	public override bool Check()
	{
		// get our targetable
		Controller a_controller = BehaviourUtils.GetContextController(this, m_context);
		if (ReferenceEquals(a_controller, null))
		{
			return false;
		}

		switch (m_timerCheckType)
		{
		case TimerCheckType.GreaterThanEqual:
			return a_controller.WraithDrain >= m_value;
		case TimerCheckType.LessThanEqual:
			return a_controller.WraithDrain <= m_value;
		default:
			throw new System.NotSupportedException();
		}
	}
}
