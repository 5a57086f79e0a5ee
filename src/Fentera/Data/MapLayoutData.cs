using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentera.Data
{
	/// <summary>
	/// A map layout: the grid size, the slots (each on its own cell), the entry slot and the wall
	/// places. Horizontal walls lie between rows (GridWidth * (GridHeight - 1) of them, row by
	/// row); vertical walls lie between columns ((GridWidth - 1) * GridHeight of them).
	/// </summary>
	[Serializable]
	public class MapLayoutData
	{
		public int GridWidth;

		public int GridHeight;

		/// <summary>
		/// Index in SlotData of the slot the player enters on.
		/// </summary>
		public int EntrySlotIndex;

		public MapSlotData[] SlotData = new MapSlotData[0];

		public MapWallData[] HorizontalWallData = new MapWallData[0];

		public MapWallData[] VerticalWallData = new MapWallData[0];

		public MapLayoutData()
		{
		}

		public MapLayoutData(MapLayoutData a_data)
		{
			Clone(a_data);
		}

		/// <summary>
		/// The slots that come with cards on them.
		/// </summary>
		public List<MapSlotData> FilledSlotData
		{
			get { return SlotData.Where(s => s.CardData.Count > 0).ToList(); }
		}

		/// <summary>
		/// The slots that are left for the dungeon's encounter cards: every slot but the entry and
		/// the prefilled ones.
		/// </summary>
		public int UnreservedSlotDataCount
		{
			get { return CountUnreserved(false); }
		}

		/// <summary>
		/// The unreserved slots that take plain encounters: those that are no place for the
		/// level's exit.
		/// </summary>
		public int BasicEncounterSlotCount
		{
			get { return CountUnreserved(true); }
		}

		int CountUnreserved(bool a_excludeTransition)
		{
			int count = 0;
			for (int i = 0; i < SlotData.Length; i++)
			{
				MapSlotData slot = SlotData[i];
				if (i == EntrySlotIndex || slot.CardData.Count > 0)
				{
					continue;
				}
				if (a_excludeTransition && (slot.AllowedCategories & MapLayoutSlot.Category.Transition) != 0)
				{
					continue;
				}
				count++;
			}
			return count;
		}

		/// <summary>
		/// Makes this a deep copy of a_data, so the two share no slot or wall data.
		/// </summary>
		public void Clone(MapLayoutData a_data)
		{
			GridWidth = a_data.GridWidth;
			GridHeight = a_data.GridHeight;
			EntrySlotIndex = a_data.EntrySlotIndex;
			SlotData = a_data.SlotData.Select(s => new MapSlotData(s)).ToArray();
			HorizontalWallData = a_data.HorizontalWallData.Select(w => new MapWallData(w)).ToArray();
			VerticalWallData = a_data.VerticalWallData.Select(w => new MapWallData(w)).ToArray();
		}
	}
}
