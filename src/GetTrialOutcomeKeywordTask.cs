/*
 * Reads the trial behind the encounter that owns this task. It appends the success outcome's
 * keywords to the reward list and the failure outcome's keywords to the penalty list. If the
 * encounter's source isn't a trial card, nothing is written and the task just ends.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using UnityEngine;

[Category("Adventure"), Name("Get TrialOutcome Keywords")]
public class GetTrialOutcomeKeywordTask : ActionTask
{
	[SerializeField, HideInInspector]
	public BBParameter<List<Keyword>> m_rewardTarget = new BBParameter<List<Keyword>>();

	[SerializeField, HideInInspector]
	public BBParameter<List<Keyword>> m_penaltyTarget = new BBParameter<List<Keyword>>();

	protected override string info
	{
		get {
			string result = "Get TrialOutcome Keywords";

			if (!m_rewardTarget.isNone && !m_rewardTarget.isNull)
			{
				result += "\nReward Keywords " + m_rewardTarget;
			}

			if (!m_penaltyTarget.isNone && !m_penaltyTarget.isNull)
			{
				result += "\nPenalty Keywords " + m_penaltyTarget;
			}

			return result;
		}
	}
	private Trial Trial
	{
		get
		{
			Encounter encounter = Task.GetOwner<Encounter>(ownerSystem);
			if (encounter != null)
			{
				TrialCard trialCard = encounter.Source as TrialCard;
				if (trialCard != null)
				{
					return trialCard.Trial;
				}
			}
			return null;
		}
	}
	protected override void OnExecute()
	{
		Trial trial = Trial;
		if (trial != null)
		{
			GetOutcomeKeywords(trial.SuccessOutcome, m_rewardTarget);
			GetOutcomeKeywords(trial.FailureOutcome, m_penaltyTarget);
		}
		EndAction();
	}

	/// <summary>
	/// Keywords are appended without a duplicate check, unlike in the trial keywords task, so
	/// running twice on the same list repeats them. A null outcome, or an unbound or null list, is
	/// skipped on its own without blocking the other list.
	/// </summary>
	private void GetOutcomeKeywords(TrialOutcome a_outcome, BBParameter<List<Keyword>> a_list)
	{
		if (a_outcome != null && !a_list.isNone && !a_list.isNull)
		{
			foreach (Keyword keyword in a_outcome.Keywords)
			{
				a_list.value.Add(keyword);
			}
		}
	}
}
