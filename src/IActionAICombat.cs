/// <summary>
/// An AI attack. A polite one waits its turn: while an AI runs one, the other attack slot on the
/// same target is not used for melee (see AIManager).
/// </summary>
public interface IActionAICombat
{
	bool IsPolite { get; }
}
