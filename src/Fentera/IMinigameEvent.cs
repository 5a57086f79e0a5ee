namespace Fentera
{
	/// <summary>
	/// Marks the events raised by a minigame (dice, chance, wheel, pendulum). Listeners bound to
	/// one can be let through without their condition (AloneTask).
	/// </summary>
	public interface IMinigameEvent
	{
	}
}
