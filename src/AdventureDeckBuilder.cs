using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds an adventure's decks with the player. Each step (trials, then encounters, then
/// equipment) offers a few cards of its pool at a time in the choice browser; the card the player
/// selects goes to the deck browser and the others go back to the pool. Once enough cards are
/// picked the player can confirm; the encounter and equipment picks then go to their decks, and
/// the picked trials are set up and equipped.
/// </summary>
public class AdventureDeckBuilder : MonoBehaviour
{
	/// <summary>
	/// What an adventure's setup asks of the deck builder.
	/// </summary>
	public class Data
	{
		public AdventureCard AdventureCard;
		public int RequiredEncounterCards;
		public int RequiredEquipmentCards;
		public int BaseTrialDifficulty;

		/// <summary>
		/// Added to the difficulty of each trial for every trial picked before it.
		/// </summary>
		public int TrialDifficultyOffset;

		public List<TrialCard> OptionalTrialCards = new List<TrialCard>();
		public List<Card> EncounterCardPool = new List<Card>();
		public List<Card> EquipmentCardPool = new List<Card>();
	}

	[SerializeField]
	private AltCardBrowser m_choiceBrowser;

	[SerializeField]
	private AltCardBrowser m_deckBrowser;

	[SerializeField]
	private SoundSet m_music;

	[SerializeField]
	private SoundSet m_dealMusic;

	[SerializeField]
	private AdventureDeckBuilderModeTrials m_trialsMode = new AdventureDeckBuilderModeTrials();

	[SerializeField]
	private AdventureDeckBuilderMode m_encounterMode = new AdventureDeckBuilderMode();

	[SerializeField]
	private AdventureDeckBuilderMode m_equipmentMode = new AdventureDeckBuilderMode();

	/// <summary>
	/// How many cards are offered at once.
	/// </summary>
	[SerializeField]
	private int m_choiceSize = 3;

	[SerializeField]
	private StringLink m_confirmText = new StringLink();

	private Data m_buildData;
	private AdventureDeckBuilderMode m_currentMode;
	private Action<List<Card>> m_modeCallback;
	private Dictionary<Card, Card> m_prefabs = new Dictionary<Card, Card>();

	public event Action<AdventureDeckBuilderMode> OnModeSet;
	public event Action<Card> OnCardChosen;
	public event Action<Card> OnCardDismissed;
	public event Action<CardContainer, Card, bool> OnBrowserCardHoveredEvent;

	public AltCardBrowser ChoiceBrowser { get { return m_choiceBrowser; } }
	public AltCardBrowser DeckBrowser { get { return m_deckBrowser; } }

	public SoundSet Music { get { return m_music; } }
	public SoundSet DealMusic { get { return m_dealMusic; } }

	/// <summary>
	/// The data of the build in progress; null before the first.
	/// </summary>
	public Data BuildData { get { return m_buildData; } }

	public AdventureDeckBuilderMode CurrentMode { get { return m_currentMode; } }

	public AdventureDeckBuilderMode TrialsMode { get { return m_trialsMode; } }

	/// <summary>
	/// The traits of the cards picked in this build.
	/// </summary>
	public IEnumerable<Card.CardTrait> HighlightTraits
	{
		get
		{
			return m_trialsMode.ChosenCards.Concat(m_encounterMode.ChosenCards).Concat(m_equipmentMode.ChosenCards)
				.SelectMany(c => c.CardTraits).Distinct();
		}
	}

	void Awake()
	{
		m_choiceBrowser.OnPageCardHovered += OnBrowserCardHovered;
		m_deckBrowser.OnPageCardHovered += OnBrowserCardHovered;
	}

	void OnBrowserCardHovered(CardContainer a_container, Card a_card, bool a_hovered)
	{
		if (OnBrowserCardHoveredEvent != null)
		{
			OnBrowserCardHoveredEvent(a_container, a_card, a_hovered);
		}
	}

	/// <summary>
	/// The player picks trials from the optional trials of a_data; each picked trial is set up
	/// (one difficulty offset harder than the one picked before it) and equipped, then
	/// a_callback runs.
	/// </summary>
	public void BuildTrials(Data a_data, Action a_callback)
	{
		m_buildData = a_data;
		MusicManager.Instance.Push(m_music, false);

		RunMode(m_trialsMode, a_data.OptionalTrialCards.Cast<Card>(), 0, chosen =>
		{
			EquipTrials(chosen.Cast<TrialCard>().ToList(), 0, a_callback);
		});
	}

	void EquipTrials(List<TrialCard> a_trialCards, int a_index, Action a_callback)
	{
		if (a_index >= a_trialCards.Count)
		{
			a_callback();
			return;
		}

		int difficulty = m_buildData.BaseTrialDifficulty + m_buildData.TrialDifficultyOffset * a_index;
		a_trialCards[a_index].RunTrialInit(difficulty, (trial, trialCard) =>
		{
			PlayerTrials.Equip(new PlayerTrials.EquipData
			{
				Card = trialCard,
				TargetContainer = DeckManager.Instance.PlayerTrialDeck,
				InitObjective = true,
				Callback = c => EquipTrials(a_trialCards, a_index + 1, a_callback),
			});
		});
	}

	/// <summary>
	/// The player picks the required encounter cards, then the required equipment cards, from
	/// the pools of a_data; the picks go to the encounter and equipment decks, then a_callback
	/// runs.
	/// </summary>
	public void BuildEncountersAndEquipment(Data a_data, Action a_callback)
	{
		m_buildData = a_data;

		RunMode(m_encounterMode, a_data.EncounterCardPool, a_data.RequiredEncounterCards, encounters =>
		{
			DealTo(encounters, DeckManager.Instance.EncounterDeck);

			RunMode(m_equipmentMode, a_data.EquipmentCardPool, a_data.RequiredEquipmentCards, equipment =>
			{
				DealTo(equipment, DeckManager.Instance.EquipmentDeck);
				SetMode(null);
				a_callback();
			});
		});
	}

	void DealTo(List<Card> a_cards, CardContainer a_container)
	{
		for (int i = 0; i < a_cards.Count; i++)
		{
			Card.Deal(a_cards[i], a_container);
		}
	}

	void SetMode(AdventureDeckBuilderMode a_mode)
	{
		m_currentMode = a_mode;
		if (OnModeSet != null)
		{
			OnModeSet(a_mode);
		}
	}

	void RunMode(AdventureDeckBuilderMode a_mode, IEnumerable<Card> a_pool, int a_totalRequired, Action<List<Card>> a_callback)
	{
		a_mode.Begin(a_pool, a_totalRequired);
		m_modeCallback = a_callback;
		SetMode(a_mode);
		NextChoice();
	}

	/// <summary>
	/// Offers the next few cards of the pool, and lets the player confirm once enough are picked.
	/// </summary>
	void NextChoice()
	{
		AdventureDeckBuilderMode mode = m_currentMode;
		UpdateConfirm();

		if (mode.CardPool.Count == 0)
		{
			mode.CurrentChoice = null;
			// With nothing left to offer, a step that cannot be completed ends with what it has.
			if (mode.ChosenCards.Count < mode.TotalRequired)
			{
				Confirm();
			}
			return;
		}

		AdventureDeckBuilderMode.Choice choice = new AdventureDeckBuilderMode.Choice();
		int count = Mathf.Min(m_choiceSize, mode.CardPool.Count);
		for (int i = 0; i < count; i++)
		{
			int index = UnityEngine.Random.Range(0, mode.CardPool.Count);
			Card prefab = mode.CardPool[index];
			mode.CardPool.RemoveAt(index);

			Card card = Card.Create(prefab, m_choiceBrowser.Container, false);
			m_prefabs[card] = prefab;
			Card.Deal(card, m_choiceBrowser.Container);
			card.Selectable.SelectAction = s => Choose(card);
			choice.Cards.Add(card);

			Dictionary<string, int> history = ProfileManager.Instance.Profile.AdventureDeckbuilderHistory;
			int seen;
			history.TryGetValue(card.AssetId, out seen);
			history[card.AssetId] = seen + 1;
		}
		mode.CurrentChoice = choice;
	}

	void Choose(Card a_card)
	{
		AdventureDeckBuilderMode mode = m_currentMode;
		AdventureDeckBuilderMode.Choice choice = mode.CurrentChoice;

		choice.ChosenCards.Add(a_card);
		mode.ChosenCards.Add(a_card);
		Card.Deal(a_card, m_deckBrowser.Container);
		a_card.Selectable.SelectAction = s => Remove(a_card);
		if (OnCardChosen != null)
		{
			OnCardChosen(a_card);
		}

		for (int i = 0; i < choice.Cards.Count; i++)
		{
			Card card = choice.Cards[i];
			if (!choice.ChosenCards.Contains(card))
			{
				Dismiss(card);
			}
		}

		mode.Updated();
		NextChoice();
	}

	/// <summary>
	/// Puts a picked card back into the pool, when the step allows it.
	/// </summary>
	void Remove(Card a_card)
	{
		AdventureDeckBuilderMode mode = m_currentMode;
		if (!mode.CanRemove || !mode.ChosenCards.Remove(a_card))
		{
			return;
		}

		Dismiss(a_card);
		mode.Updated();
		UpdateConfirm();
	}

	/// <summary>
	/// Sends an offered or picked card away; its prefab goes back into the pool.
	/// </summary>
	void Dismiss(Card a_card)
	{
		m_currentMode.CardPool.Add(m_prefabs[a_card]);
		m_prefabs.Remove(a_card);
		if (OnCardDismissed != null)
		{
			OnCardDismissed(a_card);
		}
		a_card.Container.ReleaseCard(a_card);
		Destroy(a_card.gameObject);
	}

	void UpdateConfirm()
	{
		SelectionNavBar navBar = UI2D.Instance.PrimaryNavBar;
		if (m_currentMode.ChosenCards.Count >= m_currentMode.TotalRequired)
		{
			navBar.SetF3Button(new NavBarButton.Data
			{
				Action = s => Confirm(),
				Text = m_confirmText,
			});
		}
		else
		{
			navBar.ClearF3Button();
		}
	}

	/// <summary>
	/// Ends the step: the offered cards go, and the step's callback gets the picked cards.
	/// </summary>
	void Confirm()
	{
		UI2D.Instance.PrimaryNavBar.ClearF3Button();

		AdventureDeckBuilderMode mode = m_currentMode;
		if (mode.CurrentChoice != null)
		{
			for (int i = 0; i < mode.CurrentChoice.Cards.Count; i++)
			{
				Card card = mode.CurrentChoice.Cards[i];
				if (!mode.ChosenCards.Contains(card))
				{
					Dismiss(card);
				}
			}
			mode.CurrentChoice = null;
		}

		List<Card> chosen = new List<Card>(mode.ChosenCards);
		for (int i = 0; i < chosen.Count; i++)
		{
			chosen[i].Selectable.SelectAction = null;
			m_prefabs.Remove(chosen[i]);
		}

		Action<List<Card>> callback = m_modeCallback;
		m_modeCallback = null;
		callback(chosen);
	}
}
