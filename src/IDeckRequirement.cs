/// <summary>
/// A rule a card must pass to join a deck; the text (and its parameters) tells the player why it
/// failed.
/// </summary>
public interface IDeckRequirement
{
	IStringLibraryReader FailureText { get; }

	object[] FailureTextParams { get; }
}
