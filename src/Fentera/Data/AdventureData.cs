using System;
using System.Collections.Generic;

namespace Fentera.Data
{
	/// <summary>
	/// Saved state of a running adventure. Cards are stored by instance id, prefabs by card id and
	/// names by string key.
	/// </summary>
	[Serializable]
	public class AdventureData
	{
		public int LevelIndex = -1;

		public List<string> MapLayoutSets = new List<string>();

		public string EndEncounterCardPrefab;

		public List<string> EndEncounterNameKeys = new List<string>();

		public string ExitEncounterCardPrefab;

		public List<string> ExitEncounterNameKeys = new List<string>();

		public List<string> LastChosenCards = new List<string>();

		public List<string> CardsToRecirculate = new List<string>();

		public List<string> LastDealerCardInstances = new List<string>();

		public AdventureTrackingData TrackingData = new AdventureTrackingData();
	}
}
