/*
 * Moves the agent's card to the discard deck that DeckManager returns for that card, and ends the
 * action once the discard reports the move.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Name("Discard Card")]
[Category("Card")]
[Task.AllowNullAgent]
public class DiscardTask : SendCardTask
{
	protected override CardContainer TargetContainer
	{
		get
		{
			return DeckManager.Instance.GetDiscardDeck(Card);
		}
	}
	
	public override IEnumerable<string> IconNames
	{
		get
		{
			yield return "task_discard";
		}
	}

	protected override void SendCard(Card a_card)
	{
		// The action stays running until this callback fires, so the node waits for the card to
		// reach the container.
		Card.Discard(a_card, TargetContainer, (Card c, CardContainer cc) =>
		{
			EndAction();
		});
		
	}

	protected override string info
	{
		get
		{
			return "Discard " + agentInfo;
		}
	}
}
