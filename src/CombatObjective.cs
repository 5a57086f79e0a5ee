using System;
using System.Collections.Generic;
using NodeCanvas.Framework;

/// <summary>
/// A goal of a fight, set on the combat task. It is prepared before the fight, tells the fight
/// when it is met, and gets a last step when the combat task ends.
/// </summary>
[Serializable]
public abstract class CombatObjective : ICardHolder
{
	/// <summary>
	/// The objective's step at the end of the combat task.
	/// </summary>
	public class EndCombatTaskSequencable : ISequencable
	{
		private readonly CombatObjective m_objective;

		public EndCombatTaskSequencable(CombatObjective a_objective)
		{
			m_objective = a_objective;
		}

		public void Begin(Action a_callback)
		{
			m_objective.OnEndCombatTask(a_callback);
		}

		public bool IsValid()
		{
			return m_objective != null;
		}
	}

	/// <summary>
	/// One line describing the objective in the task's summary.
	/// </summary>
	public virtual string Summary { get { return GetType().Name; } }

	public abstract bool IsComplete { get; }

	/// <summary>
	/// Binds the objective's blackboard parameters to the task's blackboards.
	/// </summary>
	public void UpdateBBFields(IBlackboard a_blackboard, List<IBlackboard> a_nestedBlackboards)
	{
		BBParameter.SetBBFields(this, a_blackboard, a_nestedBlackboards);
	}

	/// <summary>
	/// Gets ready before the fight loads; the callback runs once it is.
	/// </summary>
	public virtual void Prepare(Action a_callback)
	{
		a_callback();
	}

	/// <summary>
	/// The fight is over and the level is being left.
	/// </summary>
	public virtual void OnExitCombat()
	{
	}

	protected virtual void OnEndCombatTask(Action a_callback)
	{
		a_callback();
	}

	public virtual IEnumerable<Card> GetCards()
	{
		yield break;
	}
}
