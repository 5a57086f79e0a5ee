/// <summary>
/// A task system that runs for a card (an encounter, an event listener, a fortune, a meta
/// modifier): the card its tasks work on.
/// </summary>
public interface ICardTaskSystem
{
	Card Card { get; }
}
