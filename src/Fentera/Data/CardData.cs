using System;
using System.Collections.Generic;

namespace Fentera.Data
{
	/// <summary>
	/// The saved state of one card. A card prefab holds the authored values; every instance keeps
	/// its own copy, made with the copy constructor, so changing an instance never touches the
	/// prefab.
	/// </summary>
	[Serializable]
	public class CardData
	{
		/// <summary>
		/// The asset id of the card prefab this data belongs to.
		/// </summary>
		public string Id;

		/// <summary>
		/// Unique per card instance. Empty on a prefab.
		/// </summary>
		public string InstanceId;

		/// <summary>
		/// Content version of the card. Saved data with another version than the current prefab's
		/// is reported as a conflict when a profile is updated.
		/// </summary>
		public int Version;

		/// <summary>
		/// Override title key. Empty means the authored title is used.
		/// </summary>
		public string Title;

		public string BlackboardData;

		public int Difficulty;

		/// <summary>
		/// A non-negative value replaces the card's rarity; -1 means no override.
		/// </summary>
		public int OverrideRarity = -1;

		public bool ResetOverrideOnDiscard;

		public int ScoreValue;

		/// <summary>
		/// -1 means the score is unmodified; any other value replaces ScoreValue.
		/// </summary>
		public int ModifiedScoreValue = -1;

		/// <summary>
		/// Part of the default deck.
		/// </summary>
		public bool Default;

		/// <summary>
		/// Never drawn from fallback card sets.
		/// </summary>
		public bool Hidden;

		/// <summary>
		/// Set on cards built on demand (fallback draws) rather than drawn from a deck.
		/// </summary>
		public bool InstantiatedOnDemand;

		public bool MapAppendage;

		public bool Pinned;

		public string MarkId;

		public KeyData KeyData;

		public List<Keyword> Keywords = new List<Keyword>();

		public CardSortMethodData SortMethodData;

		public CardData()
		{
		}

		public CardData(CardData a_data)
		{
			Id = a_data.Id;
			InstanceId = a_data.InstanceId;
			Version = a_data.Version;
			Title = a_data.Title;
			BlackboardData = a_data.BlackboardData;
			Difficulty = a_data.Difficulty;
			OverrideRarity = a_data.OverrideRarity;
			ResetOverrideOnDiscard = a_data.ResetOverrideOnDiscard;
			ScoreValue = a_data.ScoreValue;
			ModifiedScoreValue = a_data.ModifiedScoreValue;
			Default = a_data.Default;
			Hidden = a_data.Hidden;
			InstantiatedOnDemand = a_data.InstantiatedOnDemand;
			MapAppendage = a_data.MapAppendage;
			Pinned = a_data.Pinned;
			MarkId = a_data.MarkId;
			KeyData = a_data.KeyData;
			Keywords = a_data.Keywords != null ? new List<Keyword>(a_data.Keywords) : new List<Keyword>();
			SortMethodData = a_data.SortMethodData;
		}
	}
}
