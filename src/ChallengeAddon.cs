using System.Collections.Generic;
using System.Linq;
using Fentera.Data;
using UnityEngine;

/// <summary>
/// An add-on that brings a challenge. It is offered once the challenges it names have all been
/// completed.
/// </summary>
public class ChallengeAddon : Addon
{
	[SerializeField]
	private ChallengeCard m_challengeCard;

	[SerializeField]
	private List<ChallengeCard> m_requiredChallenges = new List<ChallengeCard>();

	public ChallengeCard ChallengeCard { get { return m_challengeCard; } }

	public bool HasMetRequirements(List<ChallengeData> a_challengeData)
	{
		for (int i = 0; i < m_requiredChallenges.Count; i++)
		{
			string id = m_requiredChallenges[i].ChallengePrefab.Id;
			if (!a_challengeData.Any(d => d.Id == id && d.TimesCompleted > 0))
			{
				return false;
			}
		}
		return true;
	}
}
