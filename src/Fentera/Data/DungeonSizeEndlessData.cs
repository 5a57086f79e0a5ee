using System;
using System.Collections.Generic;

namespace Fentera.Data
{
	/// <summary>
	/// Saved state of an endless dungeon: the layouts queued for the next levels and how many
	/// times the layouts have looped.
	/// </summary>
	[Serializable]
	public class DungeonSizeEndlessData : DungeonSizeData
	{
		public List<MapLayoutData> MapLayoutDataQueue = new List<MapLayoutData>();

		public int LoopIndex;
	}
}
