using System.Collections.Generic;

/// <summary>
/// Anything that refers to card sets.
/// </summary>
public interface ICardSetHolder
{
	IEnumerable<CardSet> GetCardSets();
}
