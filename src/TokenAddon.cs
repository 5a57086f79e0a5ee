using System.Collections.Generic;
using System.Linq;
using Fentera.Data;
using UnityEngine;

/// <summary>
/// An add-on that brings a token: the TokenOwner on the same object. The token is offered once the
/// challenges it names have all been completed.
/// </summary>
public class TokenAddon : Addon
{
	[SerializeField]
	private List<ChallengeCard> m_requiredChallenges = new List<ChallengeCard>();

	public TokenOwner TokenOwner
	{
		get
		{
			return GetComponent<TokenOwner>();
		}
	}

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
