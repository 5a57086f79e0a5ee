/*
 * Passes when some combat target shares the acting targetable's AI target and satisfies every
 * filter. Fails when there is no owning action or actor targetable.
 */
using UnityEngine;
using System.Linq;

//================================================================================

public class ConditionTargetableExists : Condition
{
	[SerializeField]
	private Transform m_filters = null;
	private CombatFilter[] m_cachedFilters = null;

	/// <summary>
	/// Filters are gathered once, from m_filters's children or from this transform's when m_filters
	/// is unset, and then cached; later hierarchy changes are not seen.
	/// </summary>
	private CombatFilter[] Filters { get { if (m_cachedFilters == null) { m_cachedFilters = ObjectUtils.GetChildren<CombatFilter>(m_filters != null ? m_filters : transform).ToArray(); } return m_cachedFilters; } }

	public override bool Check()
	{
		// get our action
		Fentera.Action a_action = Owner as Fentera.Action;
		if (ReferenceEquals(a_action, null))
		{
			return false;
		}

		// get our targetable
		Targetable a_targetable = a_action.ActorTargetable;
		if (ReferenceEquals(a_targetable, null))
		{
			return false;
		}
		
		// get our target
		Targetable a_actorTarget = a_targetable.AIController.Target;

		// loop through targets
		var combatTargets = CombatManager.Instance.Targets;
		for (int i = 0; i < combatTargets.Count; i++)
		{
			Targetable a_target = combatTargets[i];

			// Targets without an AIController are skipped; matching is by reference, so when the
			// actor has no target, targets that also have none match.
			if (ReferenceEquals(a_target.AIController, null) || !ReferenceEquals(a_actorTarget, a_target.AIController.Target))
			{
				continue;
			}
			
			bool a_targetCheck = true;
			
			// An empty filter set lets every matching target pass.
			foreach (var filter in Filters)
			{
				if (!filter.DoCheck(a_targetable, a_target))
				{
					a_targetCheck = false;
					break;
				}
			}

			if (!a_targetCheck) { continue; }
			
			// pass
			return true;
		}
		
		// fail
		return false;
	}
}
