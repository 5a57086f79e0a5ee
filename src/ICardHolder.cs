using System.Collections.Generic;

/// <summary>
/// Anything that refers to cards (a card's alias, a blackboard's card variables, a task's card
/// links), so that every card a card can bring into play can be found.
/// </summary>
public interface ICardHolder
{
	IEnumerable<Card> GetCards();
}
