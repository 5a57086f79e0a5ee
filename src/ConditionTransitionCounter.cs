/*
 * Passes while the configured ActionCounter runs and either allows a transition or has mode None;
 * with no m_from it always fails.
 */
using UnityEngine;

//================================================================================

public class ConditionTransitionCounter : Condition
{
	[SerializeField]
	private ActionCounter m_from = null;

	public override bool Check()
	{
		// check?
		if (!ReferenceEquals(m_from, null))
		{
			if (!m_from.IsRunning)
			{
				return false;
			}
			
			return m_from.CanTransition || m_from.Mode == CounterMode.None;
		}

		return false;
	}
}
