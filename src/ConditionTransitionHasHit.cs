/*
 * Uses the same two lookups as ConditionTransition, limited to ActionMelee, and adds one more way
 * to pass: the melee action has landed a hit.
 */
using UnityEngine;

//================================================================================

public class ConditionTransitionHasHit : Condition
{
	[SerializeField]
	private ActionMelee m_from = null;
	[SerializeField]
	private bool m_checkPointOfNoReturn = false;

	public override bool Check()
	{
		// check?
		if (m_from != null)
		{
			if (!m_from.IsRunning)
			{
				return false;
			}
			
			ActionMelee a_transition = m_from;
			if (a_transition == null)
			{
				return false;
			}

			// Any one suffices: an open transition window, the point of no return not reached
			// while m_checkPointOfNoReturn is set, or HasHit.
			return a_transition.CanTransition || (m_checkPointOfNoReturn && !a_transition.HasReachedPointOfNoReturn) || a_transition.HasHit;
		}
		else
		{
			// get our action
			Actor a_actor = BehaviourUtils.GetActor(this);
			if (a_actor == null)
			{
				return false;
			}
			
			ActionMelee a_transition = a_actor.GetRunningAction<ActionMelee>();
			if (a_transition == null)
			{
				return false;
			}

			// The actor's running melee is ignored when it is this condition's own action.
			if (a_transition == BehaviourUtils.GetAction(this))
			{
				return false;
			}

			// return
			return a_transition.CanTransition || (m_checkPointOfNoReturn && !a_transition.HasReachedPointOfNoReturn) || a_transition.HasHit;
		}
	}
}
