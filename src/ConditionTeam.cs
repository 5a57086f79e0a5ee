/*
 * Passes when the targetable resolved from m_context belongs to m_team; a missing targetable
 * always fails.
 */
using UnityEngine;

//================================================================================

public class ConditionTeam : Condition
{
	[SerializeField]
	private BehaviourUtils.Context m_context;
	[SerializeField]
	private TeamType m_team;
	
	public override bool Check()
	{
		// get our targetable
		Targetable a_targetable = BehaviourUtils.GetContextTargetable(this, m_context);
		if (ReferenceEquals(a_targetable, null))
		{
			return false;
		}

		// pass?
		return a_targetable.Team == m_team;
	}
}
