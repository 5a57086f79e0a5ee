/*
 * Applies or reverts a manual combat effect on the applicant's own target, passing this phase's
 * transform when applying, and finishes at once. Any other operation value throws
 * NotSupportedException.
 */
using System;
using System.Collections;
using UnityEngine;

public class TrapPhaseCombatApplicant : TrapPhase
{
	[SerializeField] private CombatApplicantManual m_combatApplicant;
	[SerializeField] private Operation m_operation;

	protected override IEnumerator Process()
	{
		switch (m_operation)
		{
			case Operation.Apply:
				m_combatApplicant.Apply(m_combatApplicant.GetTarget(), transform);
				break;
			case Operation.Revert:
				m_combatApplicant.Revert(m_combatApplicant.GetTarget());
				break;
			default:
				throw new NotSupportedException();
		}
		yield break;
	}

	public enum Operation
	{
		Apply = 0,
		Revert,
	}
}
