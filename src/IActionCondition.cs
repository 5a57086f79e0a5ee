/// <summary>
/// An action with its own check of whether it can start now, asked by the actor before it begins
/// the action.
/// </summary>
public interface IActionCondition
{
	bool Check();
}
