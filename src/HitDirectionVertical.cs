/// <summary>
/// The height a hit lands at. Normal is the plain hit.
/// </summary>
public enum HitDirectionVertical
{
	Normal,
	Upward,
	Gut,
	Downward,
}
