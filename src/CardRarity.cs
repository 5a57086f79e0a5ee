/// <summary>
/// How rare a card is. The values are saved as integers (CardData.OverrideRarity, where a negative
/// value means no override), so the order must not change.
/// </summary>
public enum CardRarity
{
	Undefined = -1,
	Common = 0,
	Platinum = 1,
	Brimstone = 2
}
