using System;
using System.Collections.Generic;

namespace Fentera.Data
{
	/// <summary>
	/// Everything a profile keeps: challenge progress, the last challenge result, owned tokens
	/// and shard types, the player's card sets, equipment stats, seen cards, key values, the
	/// player's looks, histories, scores, and the run in progress (SaveData, null when there is none).
	/// </summary>
	[Serializable]
	public class ProfileData
	{
		/// <summary>
		/// The build the profile was last saved with.
		/// </summary>
		public int LastSaveSVNBuild;

		public List<ChallengeData> ChallengeData = new List<ChallengeData>();

		public List<ChallengeData> RemovedChallengeData = new List<ChallengeData>();

		/// <summary>
		/// Null once the challenge map has shown it.
		/// </summary>
		public ChallengeResultData LastChallengeResult;

		public List<string> TokenOwners = new List<string>();

		public List<string> RemovedTokenOwners = new List<string>();

		public List<string> AddonTokenOwners = new List<string>();

		public Dictionary<string, List<string>> ShardTypeData = new Dictionary<string, List<string>>();

		public Dictionary<string, List<string>> RemovedShardTypeData = new Dictionary<string, List<string>>();

		public CardSetData DeckCardSetData = new CardSetData();

		public CardSetData LoadoutCardSetData = new CardSetData();

		public CardSetData CustomisationCardSetData = new CardSetData();

		public List<EquipmentData> EquipmentData = new List<EquipmentData>();

		/// <summary>
		/// Ids of the cards the player has seen.
		/// </summary>
		public List<string> SeenCards = new List<string>();

		public KeyData KeyData = new KeyData();

		public CustomisationData CustomisationData = new CustomisationData();

		/// <summary>
		/// The caravan's environment state (EnvironmentStateCaravanType as an int).
		/// </summary>
		public int CaravanEnvironmentState;

		/// <summary>
		/// How many adventures were completed over all runs.
		/// </summary>
		public int AdventuresComplete;

		/// <summary>
		/// Per encounter id, how often it has been met over all runs.
		/// </summary>
		public Dictionary<string, int> EncounterHistory = new Dictionary<string, int>();

		/// <summary>
		/// Per card asset id, how often the card has been offered in the adventure deck builder.
		/// </summary>
		public Dictionary<string, int> AdventureDeckbuilderHistory = new Dictionary<string, int>();

		/// <summary>
		/// Per voice clip id, how far its lines have been used.
		/// </summary>
		public Dictionary<string, VoiceClipData> VoiceClipData = new Dictionary<string, VoiceClipData>();

		/// <summary>
		/// The best score per challenge, companion and companion type.
		/// </summary>
		public List<ScoreData> HighScores = new List<ScoreData>();

		/// <summary>
		/// Every scored run, oldest first.
		/// </summary>
		public List<ScoreData> ScoreHistory = new List<ScoreData>();

		public SaveData SaveData;
	}
}
