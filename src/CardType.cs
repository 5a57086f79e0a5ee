/// <summary>
/// The kind of a card. It decides the card's default deck, discard pile and type keywords.
/// </summary>
public enum CardType
{
	Generic,
	Adventure,
	Blessing,
	Challenge,
	Chance,
	Companion,
	Curse,
	Customisation,
	Encounter,
	Equipment,
	Gain,
	Monster,
	Pain,
	Stat,
	Trial,
	Utility
}
