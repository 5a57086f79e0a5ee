/// <summary>
/// The player character's origin; stored in the profile as its int value, and an index of the
/// gender set's ethnicity sets.
/// </summary>
public enum PlayerEthnicity
{
	African,
	Asian,
	European,
}
