/*
 * Sums two counts over every trial card the player holds: its trial's dealer card prefabs and its
 * optional dealer card prefabs. It writes both totals, and their sum, into whichever output
 * parameters are bound, then ends in the same frame.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using UnityEngine;

[Category("Adventure"), Name("Get Trial Dealer Card Prefabs Count")]
public class GetTrialDealerCardPrefabsCountTask : ActionTask
{
	[SerializeField, HideInInspector]
	public BBParameter<int> m_dealerCardPrefabCount = new BBParameter<int>();

	[SerializeField, HideInInspector]
	public BBParameter<int> m_optionalDealerCardPrefabCount = new BBParameter<int>();

	[SerializeField, HideInInspector]
	public BBParameter<int> m_combinedDealerCardPrefabCount = new BBParameter<int>();

	protected override void OnExecute()
	{
		int totalDealerCardPrefabCount = 0;
		int totalOptionalDealerCardPrefabCount = 0;

		List<TrialCard> trialCards = Player.Instance.TrialsData.TrialCards;
		for (int i = 0; i < trialCards.Count; ++i)
		{
			TrialCard trialCard = trialCards[i];
			// For example, two trials with 3 and 1 prefabs, and 2 and 0, give totals of 5 and 1
			// and a combined value of 6.
			totalDealerCardPrefabCount += trialCard.Trial.DealerCardPrefabs.Count;
			totalOptionalDealerCardPrefabCount += trialCard.Trial.OptionalDealerCardPrefabs.Count;
		}

		// Each output is written only when its parameter is bound and not null. An unbound output
		// is simply skipped.
		if (!m_dealerCardPrefabCount.isNone && !m_dealerCardPrefabCount.isNull)
		{
			m_dealerCardPrefabCount.value = totalDealerCardPrefabCount;
		}

		if (!m_optionalDealerCardPrefabCount.isNone && !m_optionalDealerCardPrefabCount.isNull)
		{
			m_optionalDealerCardPrefabCount.value = totalOptionalDealerCardPrefabCount;
		}

		if (!m_combinedDealerCardPrefabCount.isNone && !m_combinedDealerCardPrefabCount.isNull)
		{
			m_combinedDealerCardPrefabCount.value = totalDealerCardPrefabCount + totalOptionalDealerCardPrefabCount;
		}

		EndAction();
	}
}
