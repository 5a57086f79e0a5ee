using System;

namespace Fentera.Data
{
	/// <summary>
	/// Saved state of a dungeon's size rule; the kinds that keep state derive from it.
	/// </summary>
	[Serializable]
	public class DungeonSizeData
	{
	}
}
