/*
 * Finds which of the player's trials dealt the card of the encounter that owns this task, and
 * stores that trial's difficulty in the target. It stores 0 when there is no owner encounter,
 * encounter card or matching trial.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using UnityEngine;

[Category("Adventure"), Name("Get Trial Difficulty From Dealer Card")]
public class GetTrialDifficultyFromDealerCard : ActionTask
{
	[SerializeField, HideInInspector]
	public BBParameter<int> m_target = new BBParameter<int>();

	protected override string info
	{
		get { return string.Format("Get Owner Trial Difficulty\nStore in {0}", m_target); }
	}
	/// <summary>
	/// Cards are matched by their card data's instance id, not by object identity. Trials are
	/// scanned in list order, and the first trial whose dealt cards contain the id wins.
	/// </summary>
	private Trial Trial
	{
		get
		{
			Encounter encounter = Task.GetOwner<Encounter>(ownerSystem);
			if (encounter != null)
			{
				Card encounterCard = encounter.Card;
				if (encounterCard != null)
				{
					List<TrialCard> playerTrialCards = Player.Instance.TrialsData.TrialCards;
					for (int i = 0; i < playerTrialCards.Count; ++i)
					{
						Trial trial = playerTrialCards[i].Trial;
						for (int j = 0; j < trial.DealerCardInstances.Count; ++j)
						{
							Card dealerCard = trial.DealerCardInstances[j];
							if (dealerCard.CardData.InstanceId == encounterCard.CardData.InstanceId)
							{
								return trial;
							}
						}
					}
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
			m_target.value = trial.Difficulty;
		}
		else
		{
			m_target.value = 0;
		}
		EndAction();
	}
}
