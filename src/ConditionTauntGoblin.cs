/*
 * Passes when the target controller was last hit within m_lastHitByTimeThreshold seconds; e.g. a
 * last hit at 12.00 and a Time.time of 12.05 gives 0.05, which passes the default 0.1.
 */
using UnityEngine;

//================================================================================

public class ConditionTauntGoblin : Condition
{
	[SerializeField]
	private float m_lastHitByTimeThreshold = 0.1f;

	public override bool Check()
	{
		// get our targetable
		Controller a_controller = BehaviourUtils.GetContextController(this, BehaviourUtils.Context.Target);
		if (ReferenceEquals(a_controller, null))
		{
			return false;
		}
		
		// check last hit by
		if (Time.time - a_controller.LastHitByTime > m_lastHitByTimeThreshold)
		{
			return false;
		}

		// pass
		return true;
	}
}
