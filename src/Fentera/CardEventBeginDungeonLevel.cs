namespace Fentera
{
	/// <summary>
	/// Adds no members to CardEvent; its type alone sets it apart.
	/// </summary>
	public class CardEventBeginDungeonLevel : CardEvent
	{
	}
}
