/// <summary>
/// Kinds of things that can come after a target. A target can repel some kinds (see
/// AITarget.IsTargetRepellent).
/// </summary>
[System.Flags]
public enum TargetableType
{
	None      = 0,
	Combatant = 1 << 0,
}
