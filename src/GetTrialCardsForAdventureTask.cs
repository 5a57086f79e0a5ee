/*
 * Filters candidate trial cards for an adventure. Each card must first pass the base task's
 * checks. A companion trial card is then allowed only if no already picked card is one, and only
 * if the adventure accepts it.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Get Trial Card(s) for Adventure"), Category("Adventure")]
public class GetTrialCardsForAdventureTask : GetCardsByConditionBaseTask
{
	protected override CardType CardType => CardType.Trial;

	protected override string info
	{
		get {
			return string.Format("<b>Get Trial Cards for Adventure</b>\n{0}", base.info);
		}
	}
	public override IEnumerable<string> IconNames
	{
		get
		{
			yield return "task_adventure";
			yield return "task_getcard";
		}
	}

	protected override bool CheckConditions(Card a_card, List<Card> a_usedCards)
	{
		if (!base.CheckConditions(a_card, a_usedCards))
		{
			return false;
		}

		TrialCard trialCard = a_card as TrialCard;
		// A trial with a CompanionType other than None is rejected as soon as any used card is
		// also a companion trial, so only the first such card gets through in one pick. Non-trial
		// cards and trials without a companion skip both checks.
		if (trialCard != null && trialCard.CompanionType != CompanionType.None)
		{
			for (int i = 0; i < a_usedCards.Count; ++i)
			{
				TrialCard usedTrialCard = a_usedCards[i] as TrialCard;
				if (usedTrialCard != null && usedTrialCard.CompanionType != CompanionType.None)
				{
					return false;
				}
			}

			if (!Adventure.CanUseTrialCard(trialCard))
			{
				return false;
			}
		}

		return true;
	}

	private CompanionCard GetCompanionCard()
	{
		if (Player.Instance == null)
		{
			return null;
		}

		return Player.Instance.CompanionCard;
	}
}
