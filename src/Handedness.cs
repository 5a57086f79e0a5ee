/// <summary>
/// How a weapon is held; the player's animator controller and combat prefab follow it.
/// </summary>
public enum Handedness
{
	NotSet,
	OneHanded,
	TwoHanded,
	DualWielding,
}
