namespace Fentera.EnvironmentalStates
{
	/// <summary>
	/// None is value 0, so an unset field reads as no wind.
	/// </summary>
	public enum EnvironmentStateWindAmount
	{
		None,
		Low,
		Medium,
		High,
	}
}
