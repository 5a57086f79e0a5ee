/// <summary>
/// When a container's effects run. Start: as the action starts. None: whenever applied.
/// DoNotExecute: the container is only a holder of lasting attributes, its effects never run as
/// part of an attack.
/// </summary>
public enum CombatStage
{
	None,
	Start,
	DoNotExecute,
}
