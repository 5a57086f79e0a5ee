/// <summary>
/// The factions a creature can belong to. Each faction is its own bit, so a value can hold several
/// factions and is tested with &amp;.
/// </summary>
[System.Flags]
public enum CreatureType
{
	None        = 0,
	Empire      = 1 << 0,
	Corrupted   = 1 << 1,
	Norse       = 1 << 2,
	Thieves     = 1 << 3,
	Skulls      = 1 << 4,
	Mage        = 1 << 5,
	Ogre        = 1 << 6,
	Wraith      = 1 << 7,
	Treants     = 1 << 8,
	Shadows     = 1 << 9,
	Goblin      = 1 << 10,
	Necromancer = 1 << 11,
	Companion   = 1 << 12,

	/// <summary>
	/// Every faction above.
	/// </summary>
	All         = (1 << 13) - 1,

	/// <summary>
	/// "No faction chosen" for the trial boss support faction. It is a bit of its own, apart from
	/// the factions and from None, because every value of this enum must be distinct: AIManager
	/// keys a dictionary by each declared value.
	/// </summary>
	NONE        = 1 << 30,
}
