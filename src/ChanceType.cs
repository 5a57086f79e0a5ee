/// <summary>
/// The outcome a chance card, wheel segment or pendulum zone stands for, from worst to best.
/// Favorable is a wheel segment that counts as a win without being a plain success.
/// </summary>
public enum ChanceType
{
	HugeFailure,
	Failure,
	Success,
	HugeSuccess,
	Favorable,
}
