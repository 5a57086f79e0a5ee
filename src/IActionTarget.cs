/// <summary>
/// An action aimed at one target.
/// </summary>
public interface IActionTarget
{
	Targetable Target { get; }
}
