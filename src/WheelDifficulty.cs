/// <summary>
/// The five tiers of a wheel spin, easiest first; a dungeon's offset moves a task's tier by whole
/// steps.
/// </summary>
public enum WheelDifficulty
{
	Easy,
	Medium,
	Hard,
	VeryHard,
	SuperHard,
}
