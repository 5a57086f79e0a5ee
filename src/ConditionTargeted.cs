/*
 * Resolves a targetable from m_context, then an actor from that targetable's object via
 * m_contextsContext, and compares the actor's running IActionTarget target with that targetable.
 */
using UnityEngine;

//================================================================================

public class ConditionTargeted : Condition
{
	[SerializeField]
	private BehaviourUtils.Context m_context;
	[SerializeField]
	private BehaviourUtils.Context m_contextsContext = BehaviourUtils.Context.Target;

	/// <summary>
	/// Passes only while the actor resolved through m_contextsContext runs an IActionTarget aimed
	/// at this targetable.
	/// </summary>
	public override bool Check()
	{
		Targetable a_targetable = BehaviourUtils.GetContextTargetable(this, m_context);
		if (ReferenceEquals(a_targetable, null))
		{
			return false;
		}
		
		// The context lookup starts from the targetable's game object, not from this condition.
		Actor a_actorTargetable = BehaviourUtils.GetContext<Actor>(a_targetable.gameObject, m_contextsContext);
		if (ReferenceEquals(a_actorTargetable, null))
		{
			return false;
		}

		var runningActionTarget = a_actorTargetable.GetRunningAction<IActionTarget>();
		if (runningActionTarget == null)
		{
			return false;
		}

		// Reference comparison, so only the exact same Targetable instance passes.
		return ReferenceEquals(runningActionTarget.Target, a_targetable);
	}
}
