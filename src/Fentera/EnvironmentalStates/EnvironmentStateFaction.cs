namespace Fentera.EnvironmentalStates
{
	/// <summary>
	/// Who holds the level: nobody in particular, or the corruption.
	/// </summary>
	public enum EnvironmentStateFaction
	{
		None,
		Corrupted,
	}
}
