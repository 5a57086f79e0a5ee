/// <summary>
/// How a pendulum replay changes the swing: difficulty tiers up or down, and extra seconds on the
/// swing time.
/// </summary>
public struct PendulumReplay
{
	public int DifficultyOffset;
	public float TimeOffset;
}
