/// <summary>
/// Marks the tasks that run a minigame (dice, chance cards, wheel, pendulum).
/// </summary>
public interface IMinigameTask
{
}
