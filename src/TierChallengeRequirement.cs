using System.Collections.Generic;
using Fentera.Data;

/// <summary>
/// The challenge's tier must be open: the player has completed at least its Requisite of the
/// set's challenges. A challenge that is not in the set is not held back.
/// </summary>
public class TierChallengeRequirement : IChallengeRequirement
{
	public bool Check(ChallengeSet a_challengeSet, Challenge a_challenge, List<ChallengeData> a_challengeData)
	{
		foreach (ChallengeTier tier in a_challengeSet.ChallengeTiers)
		{
			foreach (ChallengeCard card in tier.ChallengeCardPrefabs)
			{
				if (card.ChallengePrefab.Id == a_challenge.Id)
				{
					return tier.Requisite <= Challenge.GetCompletedCount(a_challengeSet, a_challengeData);
				}
			}
		}
		return true;
	}
}
