using System;

namespace Fentera.Data
{
	/// <summary>
	/// What the profile keeps of one challenge: how often it was attempted and completed, the best
	/// adventure progress reached, and the decks chosen for it.
	/// </summary>
	[Serializable]
	public class ChallengeData
	{
		public string Id;

		public int TimesAttempted;

		public int TimesCompleted;

		public int BestAdventureProgress;

		public PlayerDeckData PlayerDeckData = new PlayerDeckData();

		public ChallengeData()
		{
		}

		public ChallengeData(ChallengeData a_data)
		{
			Id = a_data.Id;
			TimesAttempted = a_data.TimesAttempted;
			TimesCompleted = a_data.TimesCompleted;
			BestAdventureProgress = a_data.BestAdventureProgress;
			PlayerDeckData = a_data.PlayerDeckData;
		}
	}
}
