/// <summary>
/// A card the player can wear: equipped, put in reserve, or neither.
/// </summary>
public interface IEquippableCard
{
	bool IsEquipped { get; }

	bool IsReserved { get; }
}
