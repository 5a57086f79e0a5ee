/// <summary>
/// A named place in a browsed list of cards: the index of its first card and whether a card
/// belongs to it.
/// </summary>
public interface ICardBookmark
{
	IStringLibraryReader Title { get; }

	int Index { get; }

	bool Evaluate(Card a_card);
}
