/// <summary>
/// The side a hit swings in from. Center is a straight hit.
/// </summary>
public enum HitDirection
{
	Center,
	Left,
	Right,
}
