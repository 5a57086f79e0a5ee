/// <summary>
/// A card that brings a modifier into combat. Modifier is the reference to the modifier prefab.
/// </summary>
public interface IModifierOwner
{
	ModifierRef Modifier { get; }
}
