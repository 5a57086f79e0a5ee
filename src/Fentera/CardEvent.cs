namespace Fentera
{
	/// <summary>
	/// Base of the events that cards listen to (CardEventListener). A card event is its own event
	/// type, triggered before its SimpleEvent twin where there is one, and runs its listeners the
	/// way a SimpleEvent does.
	/// </summary>
	public class CardEvent : SimpleEvent
	{
	}
}
