using System;

namespace Fentera.Data
{
	/// <summary>
	/// Saved progress of one faction through its rule change sessions (CreatureType as an int).
	/// </summary>
	[Serializable]
	public class FactionRuleChangeData
	{
		public int Faction;

		/// <summary>
		/// The last session applied; -1 before the first.
		/// </summary>
		public int SessionIndex = -1;
	}
}
