/// <summary>
/// How a combat effect reaches its target.
/// </summary>
public enum CombatSource
{
	Melee,
	Ranged,
	Ability,
}
