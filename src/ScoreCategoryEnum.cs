/// <summary>
/// What a score entry was earned for; the challenge applies a multiplier per category.
/// </summary>
public enum ScoreCategoryEnum
{
	CompletedTrialCards,
	SacrificedEquipment,
	SacrificedBlessings,
	WillingCurses,
	CompletedAdventureCards,
	TrialX,
	DominanceTrialX,
}
