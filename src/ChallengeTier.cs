using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One tier of a challenge set: its challenges open once the player has completed Requisite of
/// the set's challenges.
/// </summary>
public class ChallengeTier : MonoBehaviour
{
	[SerializeField]
	private int m_requisite;

	[SerializeField]
	private List<ChallengeCard> m_challengeCardPrefabs = new List<ChallengeCard>();

	[SerializeField]
	private VoiceClip m_challengeMapUnlockVoiceClip;

	public int Requisite { get { return m_requisite; } }

	public IEnumerable<ChallengeCard> ChallengeCardPrefabs { get { return m_challengeCardPrefabs; } }

	/// <summary>
	/// What the dealer says on the challenge map while this is the highest open tier.
	/// </summary>
	public VoiceClip ChallengeMapUnlockVoiceClip { get { return m_challengeMapUnlockVoiceClip; } }
}
