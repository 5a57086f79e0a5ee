/// <summary>
/// An action that other actions may follow before it ends: once CanTransition is true the next
/// one may start. Past the point of no return it will play out.
/// </summary>
public interface IActionTransition
{
	bool CanTransition { get; }
	bool HasReachedPointOfNoReturn { get; }
}
