using System;
using System.Collections;
using System.Collections.Generic;
using Fentera.Data;
using UnityEngine;

/// <summary>
/// The board the challenges are chosen on: a pin (prop) on each place whose challenge is open,
/// the container the challenge cards lie in, and the challenge targeted by the menu.
/// </summary>
public class ChallengeMap : MonoBehaviour
{
	/// <summary>
	/// The state the map was last drawn in: the highest open tier and the next locked one, the
	/// result it was drawn for, and the places whose challenges are open.
	/// </summary>
	public class StateData
	{
		public ChallengeTier HighestAvailableTier;
		public ChallengeTier NextLockedTier;
		public ChallengeResultData Result;
		public List<ChallengeMapLocation> OpenLocations = new List<ChallengeMapLocation>();
	}

	private static ChallengeMap m_instance;
	public static ChallengeMap Instance { get { return m_instance; } }

	[SerializeField]
	private CardContainer m_challengeCardContainer;

	[SerializeField]
	private ChallengeMapLocations m_locations;

	[SerializeField]
	private ChallengeMapUnlockSequence m_unlockSequence;

	private UISelectableGroup m_selectableGroup;
	private StateData m_state;
	private bool m_pinsShown = true;

	/// <summary>
	/// Raised with the id of the targeted challenge card (null when none is).
	/// </summary>
	public event Action<string> OnTargetSet;

	/// <summary>
	/// Raised when the player comes back to the map from the deck builder.
	/// </summary>
	public event Action OnReturnFromDeckbuilder;

	public CardContainer ChallengeCardContainer { get { return m_challengeCardContainer; } }

	public UISelectableGroup SelectableGroup { get { return m_selectableGroup; } }

	public ChallengeMapUnlockSequence UnlockSequence { get { return m_unlockSequence; } }

	/// <summary>
	/// The challenge the menu points at; the markers follow it.
	/// </summary>
	public ChallengeCard Target
	{
		set
		{
			if (OnTargetSet != null)
			{
				OnTargetSet(value != null ? value.CardData.Id : null);
			}
		}
	}

	void Awake()
	{
		m_instance = this;
		m_selectableGroup = GetComponent<UISelectableGroup>();
	}

	void OnDestroy()
	{
		if (m_instance == this)
		{
			m_instance = null;
		}
	}

	/// <summary>
	/// Draws the map for the current challenge set as a_challengeData has opened it: the pins
	/// stand of the challenges in a_highestAvailable or a tier before it whose requirements
	/// a_challengeData meets, the others are down.
	/// </summary>
	public StateData UpdateState(List<ChallengeData> a_challengeData, ChallengeResultData a_result, ChallengeTier a_highestAvailable, ChallengeTier a_nextLocked)
	{
		StateData state = new StateData
		{
			HighestAvailableTier = a_highestAvailable,
			NextLockedTier = a_nextLocked,
			Result = a_result,
		};

		ChallengeSet challengeSet = ChallengeManager.Instance.ChallengeSet;
		foreach (ChallengeMapLocation location in m_locations.AllLocations)
		{
			if (IsInOpenTier(challengeSet, a_highestAvailable, location.CardPrefab)
				&& Challenge.CheckRequirements(challengeSet, location.CardPrefab.ChallengePrefab, a_challengeData) == null)
			{
				state.OpenLocations.Add(location);
			}
		}

		m_state = state;
		UpdatePins();
		return state;
	}

	/// <summary>
	/// True when a_card is in a_challengeSet, in a_highestAvailable or a tier before it.
	/// </summary>
	public static bool IsInOpenTier(ChallengeSet a_challengeSet, ChallengeTier a_highestAvailable, ChallengeCard a_card)
	{
		if (a_highestAvailable == null)
		{
			return false;
		}

		List<ChallengeTier> tiers = a_challengeSet.ChallengeTiers;
		int highestIndex = tiers.IndexOf(a_highestAvailable);
		for (int i = 0; i <= highestIndex; i++)
		{
			foreach (ChallengeCard card in tiers[i].ChallengeCardPrefabs)
			{
				if (card == a_card)
				{
					return true;
				}
			}
		}
		return false;
	}

	public void ShowPins()
	{
		m_pinsShown = true;
		UpdatePins();
	}

	public void HidePins()
	{
		m_pinsShown = false;
		UpdatePins();
	}

	/// <summary>
	/// Raises a pin that the unlock sequence has just opened.
	/// </summary>
	public void ShowPin(ChallengeMapLocation a_location)
	{
		if (m_state != null && !m_state.OpenLocations.Contains(a_location))
		{
			m_state.OpenLocations.Add(a_location);
		}
		UpdatePins();
	}

	void UpdatePins()
	{
		foreach (ChallengeMapLocation location in m_locations.AllLocations)
		{
			bool open = m_state != null && m_state.OpenLocations.Contains(location);
			location.AnimatedProp.gameObject.SetActive(m_pinsShown && open);
		}
	}

	/// <summary>
	/// Back to the map as it stands before any state is drawn: no target, no pin up yet.
	/// </summary>
	public void ResetChallengeMap()
	{
		Target = null;
		m_state = null;
		m_pinsShown = true;
		UpdatePins();
	}

	/// <summary>
	/// Clears the map once a challenge has been taken from it.
	/// </summary>
	public void Cleanup()
	{
		Target = null;
		HidePins();
	}

	/// <summary>
	/// A challenge tab makes its challenge from a card laid on the map, in place of the last
	/// challenge's, and opens the deck builder for it; a challenge whose requirements the profile
	/// does not meet (its tier not open among them) is not made.
	/// </summary>
	public void LoadChallenge(ChallengeCard a_challengeCardPrefab)
	{
		if (Challenge.CheckRequirements(ChallengeManager.Instance.ChallengeSet, a_challengeCardPrefab.ChallengePrefab, ProfileManager.Instance.Profile.ChallengeData) != null)
		{
			return;
		}
		if (Challenge.Instance != null && Challenge.Instance.Card.Container == m_challengeCardContainer)
		{
			m_challengeCardContainer.ReleaseCard(Challenge.Instance.Card);
			Destroy(Challenge.Instance.Card.gameObject);
		}
		ChallengeCard card = (ChallengeCard)Card.Create(a_challengeCardPrefab, m_challengeCardContainer, true);
		card.CreateChallenge();
		// Enabled again, the deck builder opens for the new challenge.
		DeckBuilder.Instance.gameObject.SetActive(false);
		DeckBuilder.Instance.gameObject.SetActive(true);
		CardCamera.Instance.Add(CardCamera.Instance.DeckBuilderCamera);
		StartCoroutine(PushDeckBuilderMenu());
	}

	private IEnumerator PushDeckBuilderMenu()
	{
		while (!MenuManager.Instance.Push(MenuManager.Instance.DeckBuilderSelectModeMenu))
		{
			yield return null;
		}
	}

	/// <summary>
	/// The customisation tab targets no challenge and takes the player to customisation from the
	/// map.
	/// </summary>
	public void LoadCustomisation()
	{
		Target = null;
		CustomisationHelper.Instance.TestCustomisation();
	}

	public void ReturnFromDeckbuilder()
	{
		if (OnReturnFromDeckbuilder != null)
		{
			OnReturnFromDeckbuilder();
		}
	}
}
