using System.Collections.Generic;
using Fentera.Data;

/// <summary>
/// A condition a challenge must meet before it can be played, given the set it is in and the
/// profile's challenge data.
/// </summary>
public interface IChallengeRequirement
{
	bool Check(ChallengeSet a_challengeSet, Challenge a_challenge, List<ChallengeData> a_challengeData);
}
