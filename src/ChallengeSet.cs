using System.Collections.Generic;
using System.Linq;
using Fentera.Data;
using UnityEngine;

/// <summary>
/// A set of challenges in tiers (the main game's, the add-ons', the mods'), kept as an asset. Its
/// tiers sit on its child objects, in the order they open.
/// </summary>
public class ChallengeSet : MonoBehaviour, IAsset
{
	[SerializeField]
	private string m_id;

	[SerializeField]
	[HideInInspector]
	private string m_assetGuid;

	[SerializeField]
	private List<ChallengeTier> m_challengeTiers = new List<ChallengeTier>();

	public string AssetId { get { return m_id; } }
	public string AssetGuid { get { return m_assetGuid; } }

	public List<ChallengeTier> ChallengeTiers { get { return m_challengeTiers; } }

	/// <summary>
	/// The challenges of every tier, tier by tier.
	/// </summary>
	public IEnumerable<ChallengeCard> ChallengeCardPrefabs
	{
		get { return m_challengeTiers.SelectMany(t => t.ChallengeCardPrefabs); }
	}

	/// <summary>
	/// The last tier that a_challengeData's completions of this set have opened, or null when
	/// none has opened.
	/// </summary>
	public ChallengeTier GetHighestAvailableTier(List<ChallengeData> a_challengeData)
	{
		int completed = Challenge.GetCompletedCount(this, a_challengeData);
		ChallengeTier highest = null;
		for (int i = 0; i < m_challengeTiers.Count; i++)
		{
			if (m_challengeTiers[i].Requisite <= completed)
			{
				highest = m_challengeTiers[i];
			}
		}
		return highest;
	}

	/// <summary>
	/// The first tier that a_challengeData's completions of this set have not opened yet, or null
	/// when all are open.
	/// </summary>
	public ChallengeTier GetNextLockedTier(List<ChallengeData> a_challengeData)
	{
		int completed = Challenge.GetCompletedCount(this, a_challengeData);
		for (int i = 0; i < m_challengeTiers.Count; i++)
		{
			if (m_challengeTiers[i].Requisite > completed)
			{
				return m_challengeTiers[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The set a_tier belongs to and its place among the set's tiers.
	/// </summary>
	public static bool FindChallengeSetAndTierIndex(ChallengeTier a_tier, out ChallengeSet a_challengeSet, out int a_tierIndex)
	{
		a_challengeSet = a_tier.GetComponentInParent<ChallengeSet>();
		a_tierIndex = a_challengeSet != null ? a_challengeSet.ChallengeTiers.IndexOf(a_tier) : -1;
		return a_tierIndex >= 0;
	}
}
