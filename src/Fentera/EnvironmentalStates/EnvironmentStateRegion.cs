using UnityEngine;

namespace Fentera.EnvironmentalStates
{
	/// <summary>
	/// A region of the world; the states made for it name it, and a level asks for its region's
	/// state.
	/// </summary>
	public class EnvironmentStateRegion : ScriptableObject
	{
	}
}
