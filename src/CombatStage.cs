/// <summary>
/// The stage a container names for its effects: Start for an actor's attacks, None for modifiers,
/// equipment and applicants, DoNotExecute for an AI's attributes, which AIAttributes applies
/// itself, once, as the AI starts. Nothing in the combat code reads it.
/// </summary>
public enum CombatStage
{
	None,
	Start,
	DoNotExecute,
}
