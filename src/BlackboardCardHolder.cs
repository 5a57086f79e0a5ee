using System.Collections.Generic;
using NodeCanvas.Framework;

/// <summary>
/// A blackboard seen as a card holder and card set holder: the cards its card link variables
/// point to and the card sets its card set link variables point to.
/// </summary>
public class BlackboardCardHolder : ICardHolder, ICardSetHolder
{
	private readonly Blackboard m_blackboard;

	public BlackboardCardHolder(Blackboard a_blackboard)
	{
		m_blackboard = a_blackboard;
	}

	public IEnumerable<Card> GetCards()
	{
		foreach (Variable variable in m_blackboard.variables.Values)
		{
			CardLink cardLink = variable.value as CardLink;
			if (cardLink != null)
			{
				Card card = cardLink.Resolve();
				if (card != null)
				{
					yield return card;
				}
			}

			IEnumerable<CardLink> cardLinks = variable.value as IEnumerable<CardLink>;
			if (cardLinks != null)
			{
				foreach (CardLink link in cardLinks)
				{
					Card card = link != null ? link.Resolve() : null;
					if (card != null)
					{
						yield return card;
					}
				}
			}
		}
	}

	public IEnumerable<CardSet> GetCardSets()
	{
		foreach (Variable variable in m_blackboard.variables.Values)
		{
			CardSetLink cardSetLink = variable.value as CardSetLink;
			CardSet cardSet = cardSetLink != null ? cardSetLink.Resolve() : null;
			if (cardSet != null)
			{
				yield return cardSet;
			}
		}
	}
}
