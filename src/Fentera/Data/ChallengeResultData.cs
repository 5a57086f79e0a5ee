using System;

namespace Fentera.Data
{
	/// <summary>
	/// The outcome of the last challenge run, kept until the challenge map has shown what it
	/// unlocked: the challenge, whether a silver token was won and the gold token won, if any.
	/// </summary>
	[Serializable]
	public class ChallengeResultData
	{
		public string ChallengeId;

		public bool SilverToken;

		public string GoldTokenId;

		public ChallengeResultData()
		{
		}

		public ChallengeResultData(string a_challengeId)
		{
			ChallengeId = a_challengeId;
		}
	}
}
