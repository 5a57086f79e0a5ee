using System;

namespace Fentera.Data
{
	/// <summary>
	/// Saved state of one dungeon level: its map layout and the card that leaves it.
	/// </summary>
	[Serializable]
	public class DungeonLevelData
	{
		public MapLayoutData MapLayoutData;

		/// <summary>
		/// Null when the level has no exit card.
		/// </summary>
		public CardData ExitCardPrefabData;
	}
}
