/// <summary>
/// The five tiers of a chance card shuffle, easiest first; a dungeon's offset moves a task's tier
/// by whole steps.
/// </summary>
public enum ChanceDifficulty
{
	Easy,
	Medium,
	Hard,
	VeryHard,
	SuperHard,
}
