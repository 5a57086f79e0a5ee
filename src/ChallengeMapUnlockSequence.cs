using System;
using System.Collections;
using System.Collections.Generic;
using Fentera.Data;
using UnityEngine;

/// <summary>
/// Shows what a challenge result opened on the challenge map: one after another, the pins of the
/// newly opened tiers' challenges rise.
/// </summary>
public class ChallengeMapUnlockSequence : MonoBehaviour
{
	[SerializeField]
	private ChallengeMap m_challengeMap;

	[SerializeField]
	private ChallengeMapLocations m_locations;

	/// <summary>
	/// The wait before the first pin when the sequence follows a challenge.
	/// </summary>
	[SerializeField]
	private float m_startDelay = 1f;

	[SerializeField]
	private float m_pinInterval = 0.5f;

	private List<ChallengeMapLocation> m_unlockedLocations = new List<ChallengeMapLocation>();

	/// <summary>
	/// Works out which places a_state opened beyond those already up: the challenges of the tiers
	/// after a_state's highest open tier, up to its next locked tier (or the last tier). Nothing
	/// opened when a_state has no next locked tier to show.
	/// </summary>
	public void Prepare(ChallengeResultData a_result, ChallengeMap.StateData a_state)
	{
		m_unlockedLocations.Clear();
		if (a_state == null || a_state.NextLockedTier == null)
		{
			return;
		}

		ChallengeSet challengeSet = ChallengeManager.Instance.ChallengeSet;
		List<ChallengeTier> tiers = challengeSet.ChallengeTiers;
		int first = a_state.HighestAvailableTier != null ? tiers.IndexOf(a_state.HighestAvailableTier) + 1 : 0;
		int last = tiers.IndexOf(a_state.NextLockedTier);

		foreach (ChallengeMapLocation location in m_locations.AllLocations)
		{
			for (int i = first; i < last; i++)
			{
				foreach (ChallengeCard card in tiers[i].ChallengeCardPrefabs)
				{
					if (card == location.CardPrefab && !m_unlockedLocations.Contains(location))
					{
						m_unlockedLocations.Add(location);
					}
				}
			}
		}
	}

	/// <summary>
	/// Raises the prepared pins, a_afterChallenge waiting first for the map to come into view, and
	/// calls a_callback when the last has risen.
	/// </summary>
	public void StartSequence(bool a_afterChallenge, Action a_callback)
	{
		StartCoroutine(DoSequence(a_afterChallenge, a_callback));
	}

	IEnumerator DoSequence(bool a_afterChallenge, Action a_callback)
	{
		if (a_afterChallenge && m_unlockedLocations.Count > 0)
		{
			yield return new WaitForSeconds(m_startDelay);
		}

		for (int i = 0; i < m_unlockedLocations.Count; i++)
		{
			ChallengeMapLocation location = m_unlockedLocations[i];
			m_challengeMap.ShowPin(location);
			yield return new WaitForSeconds(m_pinInterval);
		}

		m_unlockedLocations.Clear();

		if (a_callback != null)
		{
			a_callback();
		}
	}
}
