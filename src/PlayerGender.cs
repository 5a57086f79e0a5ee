/// <summary>
/// The player character's gender; stored in the profile as its int value.
/// </summary>
public enum PlayerGender
{
	Male,
	Female,
}
