namespace Fentera.EnvironmentalStates
{
	/// <summary>
	/// Kinds of level look, as flags: a request matches every state whose bits it holds.
	/// </summary>
	[System.Flags]
	public enum EnvironmentStateType
	{
		None = 0,
		Day = 1 << 0,
		Night = 1 << 1,
		Corruption = 1 << 2,
	}
}
