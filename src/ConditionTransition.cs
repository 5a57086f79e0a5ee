/*
 * Tests whether an action may be left. It checks either the configured m_from action while that
 * action runs, or the actor's running IActionTransition, which it finds through this condition's
 * own action.
 */
using UnityEngine;

//================================================================================

public class ConditionTransition : Condition
{
	[SerializeField]
	private Fentera.Action m_from = null;
	[SerializeField]
	private bool m_checkPointOfNoReturn = false;

	public override bool Check()
	{
		// check?
		if (!ReferenceEquals(m_from, null))
		{
			if (!m_from.IsRunning)
			{
				return false;
			}
			
			IActionTransition a_transition = m_from as IActionTransition;
			if (a_transition == null)
			{
				return false;
			}
			
			// Passes while the transition window is open or, with m_checkPointOfNoReturn set,
			// while the point of no return has not yet been reached.
			return a_transition.CanTransition || (m_checkPointOfNoReturn && !a_transition.HasReachedPointOfNoReturn);
		}
		else
		{
			// get our action
			Fentera.Action a_action = BehaviourUtils.GetAction(this);
			if (ReferenceEquals(a_action, null))
			{
				return false;
			}

			// get our actor
			Actor a_actor = a_action.Actor;
			if (ReferenceEquals(a_actor, null))
			{
				return false;
			}
			
			// get our actors action
			IActionTransition a_transition = a_actor.GetRunningAction<IActionTransition>();
			if (ReferenceEquals(a_transition, null))
			{
				return false;
			}

			// check that our transition references aren't the same
			if (ReferenceEquals(a_transition, a_action))
			{
				// The running transition is rejected when it is this condition's own action, so an
				// action never satisfies its own transition check.
				return false;
			}

			// return
			return a_transition.CanTransition || (m_checkPointOfNoReturn && !a_transition.HasReachedPointOfNoReturn);
		}
	}
}
