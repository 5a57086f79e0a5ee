using System;
using System.Collections.Generic;

namespace Fentera.Data
{
	/// <summary>
	/// Saved state of the map around its layout: the map deck, the player counter's moves and
	/// false steps, the slots it stands on, came from and leaves by, and the visibility range.
	/// </summary>
	[Serializable]
	public class MapData
	{
		public List<CardData> MapDeck = new List<CardData>();

		public int LevelMoveCounter;

		public int DungeonMoveCounter;

		public int FalseSteps;

		public int FalseStepCounter;

		public int CurrentSlotIndex;

		/// <summary>
		/// -1 when there is no previous slot.
		/// </summary>
		public int PreviousSlotIndex = -1;

		public int ExitSlotIndex;

		public bool AnecdotePlayed;

		/// <summary>
		/// -1 shows every slot.
		/// </summary>
		public int VisibilityRange = -1;
	}
}
