using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Where the player builds the decks of a challenge before it is dealt. It opens when its object
/// is enabled while a challenge is set: the modes the dungeon uses become visible (a mode seen for
/// the first time is revealed by the select-mode state), the deck piles show the challenge's deck
/// data, and the state machine starts in the select-mode state. Backing out of the select-mode
/// state hides it again and returns to the challenge map.
/// </summary>
public class DeckBuilder : MonoBehaviour
{
	private const string k_seenModeKeyPrefix = "DECKBUILDER_MODE_SEEN_";

	[SerializeField]
	private DeckBuilderStateMachine m_stateMachine;

	[SerializeField]
	private DeckBuilderMode[] m_modes = new DeckBuilderMode[0];

	[SerializeField]
	private UISelectableGroup m_modeSelectableGroup;

	[SerializeField]
	private Dialogue m_recommendedDeckDialoguePrefab;

	[SerializeField]
	private StringLink m_platinumLimitReachedText = new StringLink();

	[SerializeField]
	private StringLink m_brimstoneLimitReachedText = new StringLink();

	[SerializeField]
	private StringLink m_companionRequirementText = new StringLink();

	private static DeckBuilder m_instance;

	private DeckBuilderMode m_activeMode;

	private bool m_isActive;

	private List<DeckBuilderMode> m_visibleModes = new List<DeckBuilderMode>();

	private List<DeckBuilderMode> m_newModes = new List<DeckBuilderMode>();

	private CardRarity m_lastChallengeRarity = CardRarity.Undefined;

	/// <summary>
	/// Raised with the card of the active mode's deck that is hovered, and with null when the
	/// hover leaves it.
	/// </summary>
	public event Action<Card> OnActiveModeBuildCardHoveredEvent;

	public static DeckBuilder Instance
	{
		get
		{
			return m_instance;
		}
	}

	public DeckBuilderMode[] AllModes
	{
		get
		{
			return m_modes;
		}
	}

	/// <summary>
	/// The modes the current challenge's dungeon uses (a card limit above zero).
	/// </summary>
	public List<DeckBuilderMode> VisibleModes
	{
		get
		{
			return m_visibleModes;
		}
	}

	/// <summary>
	/// Visible modes the player has not seen before, still to be revealed.
	/// </summary>
	public List<DeckBuilderMode> NewModes
	{
		get
		{
			return m_newModes;
		}
	}

	public bool HasNewModes
	{
		get
		{
			return m_newModes.Count > 0;
		}
	}

	/// <summary>
	/// The mode whose deck is being edited; null while none is.
	/// </summary>
	public DeckBuilderMode ActiveMode
	{
		get
		{
			return m_activeMode;
		}
	}

	public bool IsActive
	{
		get
		{
			return m_isActive;
		}
	}

	public bool AllDecksReady
	{
		get
		{
			for (int i = 0; i < m_visibleModes.Count; i++)
			{
				if (!m_visibleModes[i].IsReady)
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// The challenge card's rarity when its appearance was last brought up to date.
	/// </summary>
	public CardRarity LastLastChallengeRarity
	{
		get
		{
			return m_lastChallengeRarity;
		}
	}

	public UISelectableGroup ModeSelectableGroup
	{
		get
		{
			return m_modeSelectableGroup;
		}
	}

	public IStringLibraryReader PlatinumLimitReachedText
	{
		get
		{
			return m_platinumLimitReachedText;
		}
	}

	public IStringLibraryReader BrimstoneLimitReachedText
	{
		get
		{
			return m_brimstoneLimitReachedText;
		}
	}

	public IStringLibraryReader CompanionRequirementText
	{
		get
		{
			return m_companionRequirementText;
		}
	}

	private void Awake()
	{
		m_instance = this;
		m_stateMachine.Init(this);
		m_modeSelectableGroup.CancelAction = s => Close(true);
		for (int i = 0; i < m_modes.Length; i++)
		{
			DeckBuilderMode mode = m_modes[i];
			UISelectable selectable = mode.GetComponent<UISelectable>();
			if (selectable != null)
			{
				selectable.SelectAction = delegate(UISelectable s)
				{
					SetActiveMode(mode);
				};
			}
		}
	}

	private void OnDestroy()
	{
		if (m_instance == this)
		{
			m_instance = null;
		}
	}

	private void OnEnable()
	{
		if (Challenge.Instance != null)
		{
			Open();
		}
	}

	public void SetActiveState<T>() where T : DeckBuilderState
	{
		m_stateMachine.SetActiveState<T>();
	}

	/// <summary>
	/// Leaves the deck builder, its menu and camera; with a_hide its object is switched off too and
	/// the player is back on the challenge map.
	/// </summary>
	public void Close(bool a_hide)
	{
		SetActiveMode(null);
		if (m_isActive)
		{
			Challenge.Instance.Dungeon.OnDeckBuilderComplete();
		}
		m_isActive = false;
		if (a_hide)
		{
			gameObject.SetActive(false);
			ChallengeMap.Instance.ReturnFromDeckbuilder();
		}
	}

	/// <summary>
	/// Starts the challenge with the decks as they are, without the deck builder's own start: the
	/// deck piles are brought up to date for the deal and the deck builder closes.
	/// </summary>
	public void QuickChallengeStart()
	{
		for (int i = 0; i < m_modes.Length; i++)
		{
			m_modes[i].RefreshDeck();
		}
		Close(false);
	}

	/// <summary>
	/// Brings the challenge card's look up to date with its rarity.
	/// </summary>
	public void UpdateChallengeAppearance()
	{
		Card challengeCard = Challenge.Instance.Card;
		challengeCard.UpdateRarityAppearance(true);
		m_lastChallengeRarity = challengeCard.Rarity;
	}

	/// <summary>
	/// Asks the player whether to build the recommended decks; on yes the visible decks are filled
	/// with the recommended cards.
	/// </summary>
	public void PromptRecommendedDeck()
	{
		Dialogue dialogue = Dialogue.Show(m_recommendedDeckDialoguePrefab);
		dialogue.SetOptionAction(0, ApplyRecommendedDeck);
		dialogue.SetOptionAction(1, dialogue.Close);
	}

	private void ApplyRecommendedDeck()
	{
		Challenge challenge = Challenge.Instance;
		PlayerDeckUtils.RecommendDeck(ProfileManager.Instance.Profile, challenge.PlayerDeckData, challenge, challenge.Dungeon, Player.Instance.DeckCardSet.Cards, Player.Instance.LoadoutCardSet.Cards);
		for (int i = 0; i < m_visibleModes.Count; i++)
		{
			m_visibleModes[i].RefreshDeck();
		}
	}

	private void Open()
	{
		m_isActive = true;
		m_visibleModes.Clear();
		m_newModes.Clear();
		KeyData keyData = ProfileManager.Instance.Profile.KeyData;
		for (int i = 0; i < m_modes.Length; i++)
		{
			DeckBuilderMode mode = m_modes[i];
			bool visible = mode.CardLimit > 0;
			if (visible)
			{
				m_visibleModes.Add(mode);
				string seenKey = k_seenModeKeyPrefix + mode.name;
				if (keyData.GetInt(seenKey, 0) == 0)
				{
					// A mode seen for the first time stays hidden until the select-mode state
					// reveals it.
					keyData.SetInt(seenKey, 1);
					m_newModes.Add(mode);
					visible = false;
				}
			}
			mode.gameObject.SetActive(visible);
			if (visible)
			{
				mode.RefreshDeck();
			}
		}
		if (m_lastChallengeRarity == CardRarity.Undefined)
		{
			m_lastChallengeRarity = Challenge.Instance.Card.Rarity;
		}
		SetActiveState<DeckBuilderState_SelectMode>();
	}

	private void SetActiveMode(DeckBuilderMode a_mode)
	{
		if (m_activeMode != null)
		{
			m_activeMode.Deck.Container.SelectableGroup.OnChildHoveredEvent -= OnBuildCardHovered;
		}
		m_activeMode = a_mode;
		if (m_activeMode != null)
		{
			m_activeMode.Deck.Container.SelectableGroup.OnChildHoveredEvent += OnBuildCardHovered;
		}
	}

	private void OnBuildCardHovered(UISelectableGroup a_group, UISelectable a_selectable, bool a_hovered)
	{
		if (OnActiveModeBuildCardHoveredEvent != null)
		{
			OnActiveModeBuildCardHoveredEvent(a_hovered ? a_selectable.GetComponent<Card>() : null);
		}
	}
}
