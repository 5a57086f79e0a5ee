/// <summary>
/// The action an actor plays as a level ends; the level-out states wait until it is done.
/// </summary>
public interface IActionLevelOut
{
	bool IsDone { get; }
}
