namespace Fentera
{
	/// <summary>
	/// Adds no members to CardEvent beyond taking the IMinigameEvent interface.
	/// </summary>
	public class CardEventWheelPreNudge : CardEvent, IMinigameEvent
	{
	}
}
