/*
 * Gives card-driven graph actions the card their agent link resolves to, or null without an agent;
 * GetCards reports that card only when it is set directly on the task, not through a blackboard.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;

public abstract class ActionTaskCard : ActionTask<CardLink>, ICardHolder
{
	public Card Card
	{
		get
		{
			CardLink cardLink = base.agentObject;
			if (cardLink != null)
			{
				return cardLink.Resolve();
			}
			return null;
		}
	}

	public IEnumerable<Card> GetCards()
	{
		// The resolved card is reported only when the agent is overridden, does not read a
		// blackboard variable and is not empty.
		if (base.agentIsOverride && !base.overrideAgent.useBlackboard && !base.agent.IsNull)
		{
			Card card = Card;
			if (card != null)
			{
				yield return card;
			}
		}
	}
}
