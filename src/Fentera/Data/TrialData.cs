using System;
using System.Collections.Generic;

namespace Fentera.Data
{
	/// <summary>
	/// Saved state of a trial: its chosen outcomes, difficulty, dealer card instances and boss
	/// name keys.
	/// </summary>
	[Serializable]
	public class TrialData
	{
		public TrialOutcomeData SuccessOutcomeData;

		public TrialOutcomeData FailureOutcomeData;

		public int Difficulty;

		/// <summary>
		/// Instance ids of the dealer cards the trial put into the decks.
		/// </summary>
		public List<string> DealerCards = new List<string>();

		public string BossNameShortKey;

		public string BossNameLongKey;

		public string BossDescKey;
	}
}
