/// <summary>
/// What kind of thing a combat effect container is: a plain one (attributes, modifiers) or an
/// ability (an attack or skill of an actor).
/// </summary>
public enum CombatCategory
{
	None,
	Ability,
}
