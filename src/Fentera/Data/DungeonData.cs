using System;
using System.Collections.Generic;

namespace Fentera.Data
{
	/// <summary>
	/// Saved state of a dungeon: its levels, the level being played, how often each encounter has
	/// been met in the dungeon and in the level, and the state of its size rule.
	/// </summary>
	[Serializable]
	public class DungeonData
	{
		public List<DungeonLevelData> DungeonLevelData = new List<DungeonLevelData>();

		public int LevelIndex;

		public Dictionary<string, int> DungeonEncounterHistory = new Dictionary<string, int>();

		public Dictionary<string, int> LevelEncounterHistory = new Dictionary<string, int>();

		public DungeonSizeData DungeonSizeData;
	}
}
