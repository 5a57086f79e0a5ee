/// <summary>
/// Chooses how a card flies between containers.
/// </summary>
public static class CardMotionConfig
{
	/// <summary>
	/// The flight path named by the target container's CardPositionFlightPath. A card that comes
	/// from no container (a new card, already placed by Card.Create) and a target without a named
	/// path fly straight (null). a_index, the card's place in the target, does not change the path.
	/// </summary>
	public static FlightPath GetFlightPath(CardContainer a_fromContainer, CardContainer a_toContainer, int a_index)
	{
		if (a_fromContainer == null || a_toContainer == null)
		{
			return null;
		}
		string name = a_toContainer.CardPositionFlightPath;
		if (string.IsNullOrEmpty(name) || CardManager.Instance == null)
		{
			return null;
		}
		return CardManager.Instance.GetCardFlightPath(name);
	}
}
