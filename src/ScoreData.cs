using System;
using System.Collections.Generic;

/// <summary>
/// The score of one scored run: the challenge card, the companion card and its type it was
/// played with, and each score entry earned.
/// </summary>
[Serializable]
public class ScoreData
{
	[Serializable]
	public class Entry
	{
		public ScoreCategoryEnum Category;

		/// <summary>
		/// The id of the card the points came from ("generic" for points of no card).
		/// </summary>
		public string Id;

		public int Value;
	}

	/// <summary>
	/// Id of the challenge card; empty when the run was not scored.
	/// </summary>
	public string ChallengeCard;

	/// <summary>
	/// Id of the companion card.
	/// </summary>
	public string Companion;

	/// <summary>
	/// The companion's type mask.
	/// </summary>
	public int CompanionType;

	public List<Entry> Entries = new List<Entry>();

	public ScoreData()
	{
	}

	public ScoreData(ScoreData a_data)
	{
		ChallengeCard = a_data.ChallengeCard;
		Companion = a_data.Companion;
		CompanionType = a_data.CompanionType;
		for (int i = 0; i < a_data.Entries.Count; i++)
		{
			Entry entry = a_data.Entries[i];
			Entries.Add(new Entry { Category = entry.Category, Id = entry.Id, Value = entry.Value });
		}
	}
}
