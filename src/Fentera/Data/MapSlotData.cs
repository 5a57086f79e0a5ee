using System;
using System.Collections.Generic;

namespace Fentera.Data
{
	/// <summary>
	/// Saved state of one map slot: its grid cell, the categories of card it takes, and the cards
	/// and spices on it. In a layout definition the cards are the slot's prefill.
	/// </summary>
	[Serializable]
	public class MapSlotData
	{
		public int X;

		public int Y;

		public MapLayoutSlot.Category AllowedCategories;

		/// <summary>
		/// Out of the visibility range when saved.
		/// </summary>
		public bool Hidden;

		public List<CardData> CardData = new List<CardData>();

		public List<SpiceData> SpiceData = new List<SpiceData>();

		public MapSlotData()
		{
		}

		public MapSlotData(MapSlotData a_data)
		{
			X = a_data.X;
			Y = a_data.Y;
			AllowedCategories = a_data.AllowedCategories;
			Hidden = a_data.Hidden;
			CardData = new List<CardData>(a_data.CardData);
			SpiceData = new List<SpiceData>(a_data.SpiceData);
		}
	}
}
