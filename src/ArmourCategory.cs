/// <summary>
/// The category of a piece of armour. The armour refs and the conditions that test for a category
/// hold the values; no code names one.
/// </summary>
public enum ArmourCategory
{
}
