using System;
using System.Collections.Generic;

namespace Fentera.Data
{
	/// <summary>
	/// Saved state of a dungeon fitted to its card count: the chosen combination of layout sizes,
	/// the level reached in it, and the layouts already used.
	/// </summary>
	[Serializable]
	public class DungeonSizeFitData : DungeonSizeData
	{
		public int ComboIndex;

		public int SizeIndex;

		public List<MapLayoutData> UsedMapLayoutData = new List<MapLayoutData>();
	}
}
