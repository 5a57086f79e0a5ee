/// <summary>
/// Marks the tasks that take the player out of a level or a challenge; an encounter card with one
/// is a transition card.
/// </summary>
public interface ITransitionCardTask
{
}
