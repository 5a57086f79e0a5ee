/// <summary>
/// Moves one card to its place in its container (CardContainer.RepositionCard). The callback
/// gets the card's motion controller and the target it moved to (null for an instant move).
/// </summary>
public class RepositionData
{
	public Card Card;

	public float Duration = global::Card.DefaultDealDuration;

	public FlightPath FlightPath;

	public System.Action<MotionController, MotionTarget> Callback;
}
