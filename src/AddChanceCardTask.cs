/*
 * Graph action that adds cards to the chance card task now running. The list holds the blackboard
 * card links it resolves, then a new chance card for each count in every type descriptor.
 * ChanceCardTask.RunningTask receives the whole list with EndAction as its completion callback, so
 * this action ends when the cards have been added.
 */
using System;
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Serializable]
[Name("Add Chance Cards")]
[Category("Chance Cards")]
public class AddChanceCardTask : ActionTask, ICardHolder, IKeywordOwner
{
	protected override string info
	{
		get
		{
			return "Add cards to the running chance card task";
		}
	}

	[HideInInspector]
	[SerializeField]
	public BBParameter<List<CardLink>> m_bbCards = new BBParameter<List<CardLink>>();

	[SerializeField]
	[HideInInspector]
	[IncludeParseVariables]
	public List<ChanceCardTask.ChanceTypeDescriptor> m_chanceTypeDescriptors = new List<ChanceCardTask.ChanceTypeDescriptor>();

	protected override void OnExecute()
	{
		List<Card> list = new List<Card>();
		if (m_bbCards.value != null)
		{
			// Blackboard cards come first in the list, ahead of the generated chance cards.
			list.AddRange(m_bbCards.value.Resolve());
		}
		foreach (ChanceCardTask.ChanceTypeDescriptor chanceTypeDescriptor in m_chanceTypeDescriptors)
		{
			// A descriptor with a count of 3 adds three new cards of its chance type; a count of
			// zero or less adds none.
			for (int i = 0; i < chanceTypeDescriptor.Count; i++)
			{
				list.Add(ChanceCardTask.CreateChanceCard(chanceTypeDescriptor.ChanceType));
			}
		}
		ChanceCardTask runningTask = ChanceCardTask.RunningTask;
		runningTask.AddCards(list, EndAction, false);
	}

	public IEnumerable<Card> GetCards()
	{
		// Only links set directly on the task are reported; links read from a blackboard, and
		// links that resolve to null, are left out.
		if (!m_bbCards.useBlackboard && m_bbCards.value != null)
		{
			for (int i = 0; i < m_bbCards.value.Count; i++)
			{
				Card card = m_bbCards.value[i].Resolve();
				if (card != null)
				{
					yield return card;
				}
			}
		}
	}

	public IEnumerable<Keyword> Keywords
	{
		get
		{
			// The task always reports the Chance keyword, whatever cards it holds.
			yield return Keyword.Chance;
		}
	}
}
