/// <summary>
/// How an AI fights its target: up close or from range.
/// </summary>
public enum AIMode
{
	Melee,
	Ranged,
}
