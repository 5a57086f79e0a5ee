using System;
using System.Collections.Generic;
using System.Linq;
using Fentera.Data;
using UnityEngine;

/// <summary>
/// Holds the challenge sets and the one being played from, and answers what the challenge map
/// asks about them.
/// </summary>
public class ChallengeManager : MonoBehaviour
{
	/// <summary>
	/// The names of the challenge set assets.
	/// </summary>
	public enum ChallengeSetNames
	{
		ChallengeSet_Game,
		ChallengeSet_DLC,
		ChallengeSet_Mod,
	}

	/// <summary>
	/// Raised with the challenge when a challenge is completed.
	/// </summary>
	public static Action<Challenge> OnChallengeCompleted;

	private static ChallengeManager m_instance;
	public static ChallengeManager Instance { get { return m_instance; } }

	/// <summary>
	/// Seconds without input after which the player counts as idle.
	/// </summary>
	[SerializeField]
	private float m_idleTime = 30f;

	[SerializeField]
	private CardSet m_defaultFallbackCardSet;

	private List<ChallengeSet> m_challengeSets = new List<ChallengeSet>();
	private ChallengeSet m_challengeSet;
	private Dictionary<string, int> m_numChallenges = new Dictionary<string, int>();

	public float IdleTime { get { return m_idleTime; } }

	/// <summary>
	/// The card set drawn from when no other fallback set gives a card.
	/// </summary>
	public CardSet DefaultFallbackCardSet { get { return m_defaultFallbackCardSet; } }

	/// <summary>
	/// The set the challenges are played from.
	/// </summary>
	public ChallengeSet ChallengeSet { get { return m_challengeSet; } }

	public IEnumerable<ChallengeCard> ChallengeCardPrefabs { get { return m_challengeSet.ChallengeCardPrefabs; } }

	/// <summary>
	/// The first challenge of the main game's first tier, or null when it has none.
	/// </summary>
	public ChallengeCard FirstCampaignChallengeCard
	{
		get
		{
			ChallengeSet gameSet = FindChallengeSet(ChallengeSetNames.ChallengeSet_Game.ToString());
			if (gameSet == null || gameSet.ChallengeTiers.Count == 0)
			{
				return null;
			}
			return gameSet.ChallengeTiers[0].ChallengeCardPrefabs.FirstOrDefault();
		}
	}

	void Awake()
	{
		m_instance = this;
	}

	void OnDestroy()
	{
		if (m_instance == this)
		{
			m_instance = null;
		}
	}

	/// <summary>
	/// Takes the challenge sets from the asset manager (mods included, so it runs after their
	/// assets are in) and plays from the main game's set unless the current one is still there.
	/// </summary>
	public void PopulateChallengeSets()
	{
		m_challengeSets = AssetManager.Instance.ChallengeSets.Assets.ToList();
		if (m_challengeSet == null || !m_challengeSets.Contains(m_challengeSet))
		{
			m_challengeSet = FindChallengeSet(ChallengeSetNames.ChallengeSet_Game.ToString());
		}
		ClearChallengeSetCaches();
	}

	/// <summary>
	/// Plays from the set named (or with the asset id) a_setName; an unknown name keeps the
	/// current set.
	/// </summary>
	public void SetChallengeSet(string a_setName)
	{
		ChallengeSet challengeSet = FindChallengeSet(a_setName);
		if (challengeSet != null)
		{
			m_challengeSet = challengeSet;
		}
	}

	/// <summary>
	/// Forgets the challenge counts worked out from the profile, so they are counted again.
	/// </summary>
	public void ClearChallengeSetCaches()
	{
		m_numChallenges.Clear();
	}

	/// <summary>
	/// The number of challenges in the set a_setName: all of them with a_includeLocked, else those
	/// in the tiers the profile has opened.
	/// </summary>
	public int NumChallenges(string a_setName, bool a_includeLocked)
	{
		string key = a_setName + (a_includeLocked ? ":all" : ":open");
		int count;
		if (m_numChallenges.TryGetValue(key, out count))
		{
			return count;
		}

		count = 0;
		ChallengeSet challengeSet = FindChallengeSet(a_setName);
		if (challengeSet != null)
		{
			if (a_includeLocked)
			{
				count = challengeSet.ChallengeCardPrefabs.Count();
			}
			else
			{
				int completed = Challenge.GetCompletedCount(challengeSet, ProfileManager.Instance.Profile.ChallengeData);
				count = challengeSet.ChallengeTiers.Where(t => t.Requisite <= completed).Sum(t => t.ChallengeCardPrefabs.Count());
			}
		}

		m_numChallenges[key] = count;
		return count;
	}

	public int GetTimesCompleted(ChallengeCard a_challengeCard)
	{
		return a_challengeCard.GetTimesCompleted();
	}

	/// <summary>
	/// The customisation tab opens on the challenge map once the first campaign challenge has
	/// been completed.
	/// </summary>
	public bool CanCustomiseOnMap()
	{
		ChallengeCard first = FirstCampaignChallengeCard;
		return first != null && GetTimesCompleted(first) > 0;
	}

	ChallengeSet FindChallengeSet(string a_setName)
	{
		for (int i = 0; i < m_challengeSets.Count; i++)
		{
			ChallengeSet challengeSet = m_challengeSets[i];
			if (challengeSet.AssetId == a_setName || challengeSet.name == a_setName)
			{
				return challengeSet;
			}
		}
		return null;
	}
}
