/*
 * Discards all the cards linked in a blackboard list as one batch and ends the action from the
 * batch's callback. Links are resolved to cards first, and links whose cards no longer exist are
 * dropped before the batch is built.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Name("Discard Cards")]
[Category("Card")]
public class DiscardListTask : ActionTask
{
	[SerializeField, HideInInspector]
	public BBParameter<List<CardLink>> m_cards = new BBParameter<List<CardLink>>();
	
	public override IEnumerable<string> IconNames
	{
		get
		{
			yield return "task_discard";
		}
	}

	protected override string info
	{
		get
		{
			string title = "Discard Cards";
			
			if (m_cards != null && m_cards.value != null)
			{
				title += " in <" + m_cards + ">";
			}
			
			return title;
		}
	}

	protected override void OnExecute()
	{
		List<Card> cards = m_cards.value.Resolve<CardLink, Card>().ToList();
		// The loop runs backwards so that RemoveAt does not shift entries that have not been
		// checked yet. For example, with nulls at 1 and 2, removing 2 leaves 1 still in place.
		for (int i = cards.Count - 1; i >= 0; --i)
		{
			// Remove any destroyed cards
			if (cards[i] == null)
			{
				cards.RemoveAt(i);
			}
		}
		
		CardBatchDeal.Data data = new CardBatchDeal.Data()
		{
			Cards = cards,
			Interval = 0.05f,
			Callback = (d) => OnDiscardComplete()
		};
		
		Card.Discard(data);
	}

	private void OnDiscardComplete()
	{
		EndAction();
	}
}
