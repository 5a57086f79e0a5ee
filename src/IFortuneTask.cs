/// <summary>
/// The task of a fortune that a fortune card describes: its title for a gain or a pain, and the
/// description text with its parameters.
/// </summary>
public interface IFortuneTask
{
	/// <summary>
	/// Null when the task's stat gives no fortune title.
	/// </summary>
	IStringLibraryReader GetTitle( FortuneCard.FortuneType a_type, FortuneStringLibrary a_fortuneStringLib );

	IStringLibraryReader GetDescription();

	object[] GetDescriptionParams( StringLibrary a_stringLibrary );
}
