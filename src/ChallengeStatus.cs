/// <summary>
/// Names for the challenge states that other code waits on.
/// </summary>
public static class ChallengeStatus
{
	/// <summary>
	/// The challenge has begun and is being played.
	/// </summary>
	public const Challenge.StatusType Begin = Challenge.StatusType.InProgress;
}
