using System;

namespace Fentera.Data
{
	/// <summary>
	/// Saved state of a trial outcome: which outcome asset it is, its difficulty and its blackboard.
	/// </summary>
	[Serializable]
	public class TrialOutcomeData
	{
		public string Id;

		public int Difficulty;

		public string BlackboardData;
	}
}
