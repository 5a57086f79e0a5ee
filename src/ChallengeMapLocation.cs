using UnityEngine;

/// <summary>
/// A place on the challenge map: the prop standing there and the challenge it stands for.
/// </summary>
public class ChallengeMapLocation : MonoBehaviour
{
	[SerializeField]
	private AnimatedProp m_animatedProp;

	[SerializeField]
	private ChallengeCard m_cardPrefab;

	public AnimatedProp AnimatedProp { get { return m_animatedProp; } }

	public ChallengeCard CardPrefab { get { return m_cardPrefab; } }

	/// <summary>
	/// The challenge is in a tier of the current challenge set that the profile has opened.
	/// </summary>
	public bool IsUnlocked
	{
		get
		{
			ChallengeSet challengeSet = ChallengeManager.Instance.ChallengeSet;
			ChallengeTier highestAvailable = challengeSet.GetHighestAvailableTier(ProfileManager.Instance.Profile.ChallengeData);
			return ChallengeMap.IsInOpenTier(challengeSet, highestAvailable, m_cardPrefab);
		}
	}
}
