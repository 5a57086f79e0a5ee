namespace Fentera.EnvironmentalStates
{
	/// <summary>
	/// Looks of the caravan between levels, as flags.
	/// </summary>
	[System.Flags]
	public enum EnvironmentStateCaravanType
	{
		None = 0,
		Sunrise = 1 << 0,
		Sunset = 1 << 1,
		Twitch = 1 << 2,
	}
}
