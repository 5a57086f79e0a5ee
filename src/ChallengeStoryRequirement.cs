using System.Collections.Generic;
using System.Linq;
using Fentera.Data;

/// <summary>
/// The set's story opens with its first challenge: every other challenge of the set waits until
/// that one has been completed.
/// </summary>
public class ChallengeStoryRequirement : IChallengeRequirement
{
	public bool Check(ChallengeSet a_challengeSet, Challenge a_challenge, List<ChallengeData> a_challengeData)
	{
		ChallengeCard first = a_challengeSet.ChallengeCardPrefabs.FirstOrDefault();
		if (first == null || first.ChallengePrefab.Id == a_challenge.Id)
		{
			return true;
		}

		if (!a_challengeSet.ChallengeCardPrefabs.Any(c => c.ChallengePrefab.Id == a_challenge.Id))
		{
			return true;
		}

		string firstId = first.ChallengePrefab.Id;
		return a_challengeData.Any(d => d.Id == firstId && d.TimesCompleted > 0);
	}
}
