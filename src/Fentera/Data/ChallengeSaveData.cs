using System;
using System.Collections.Generic;

namespace Fentera.Data
{
	/// <summary>
	/// Saved state of a challenge run in progress.
	/// </summary>
	[Serializable]
	public class ChallengeSaveData
	{
		public int Version;

		public DateTime StartTime;

		public float Timer;

		/// <summary>
		/// Asset id of the challenge set the run belongs to.
		/// </summary>
		public string ChallengeSet;

		public List<ObjectiveChannelData> ObjectiveChannelData = new List<ObjectiveChannelData>();

		public DungeonData DungeonData;

		public CardData CampfireCardData;

		public AdventuresTrackingData AdventuresTrackingData;

		public ShopData ShopData;

		public List<FactionRuleChangeData> FactionRuleChangeData = new List<FactionRuleChangeData>();

		/// <summary>
		/// The caravan's environment state (EnvironmentStateType as an int).
		/// </summary>
		public int EnvironmentStateType;

		public string BlackboardData;

		public int DisableCampfire;

		public bool BlockCampfireAccess;
	}
}
