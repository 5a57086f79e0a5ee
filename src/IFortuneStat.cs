/// <summary>
/// A player stat that fortune cards change. It gives the card's title for a gain or a pain and its
/// own name for the card's description.
/// </summary>
public interface IFortuneStat
{
	IStringLibraryReader GetFortuneTitle( FortuneCard.FortuneType a_type, FortuneStringLibrary a_fortuneStringLib );

	IStringLibraryReader GetName();
}
