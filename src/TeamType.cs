/// <summary>
/// The side a targetable fights on. Each team is a bit, so masks of teams are tested with &amp;.
/// </summary>
[System.Flags]
public enum TeamType
{
	Player = 1 << 0,
	Enemy  = 1 << 1,
	All    = Player | Enemy,
}
