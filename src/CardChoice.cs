using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The row of cards the player picks from (a display, a shop, a peek, the chance cards): it deals
/// the choice cards into its browser's container, gives each card the choice's actions and texts,
/// and hands the selection to the cards once they have arrived. SelectableGroup is the group of
/// the confirm and cancel buttons, which stays locked while a card is picked.
/// </summary>
public class CardChoice : MonoBehaviour
{
	public class ChoiceData
	{
		public List<Card> cards = new List<Card>();

		/// <summary>
		/// The prompt shown over the cards, with its parameters.
		/// </summary>
		public IStringLibraryReader text;

		public object[] textArgs;

		public System.Action<UISelectable> continueAction;

		public IStringLibraryReader continueText;

		/// <summary>
		/// Cancel on a card.
		/// </summary>
		public System.Action<UISelectable> cancelAction;

		public IStringLibraryReader cancelText;

		/// <summary>
		/// Cancel with no card hovered.
		/// </summary>
		public System.Action<UISelectable> fallthroughCancelAction;

		public IStringLibraryReader fallthroughCancelText;

		public StringLibrary contextStringLibrary;

		/// <summary>
		/// Discard the cards already in the row first.
		/// </summary>
		public bool clearExistingCards;

		/// <summary>
		/// When above zero, the hovered (or first) card is picked by itself after that many seconds.
		/// </summary>
		public float autoContinueTime;

		/// <summary>
		/// The browser's page buttons work while the choice is open.
		/// </summary>
		public bool allowNavBar;

		/// <summary>
		/// A chance gambit: the cards are laid out for the shuffle and the chance task hands out the
		/// selection itself.
		/// </summary>
		public bool gambit;

		public bool hideSelection;
	}

	[SerializeField]
	private AltCardBrowser m_browser;

	[SerializeField]
	private CardContainerLayout m_gambitLayoutPrefab;

	[SerializeField]
	private Transition m_transition;

	private UISelectableGroup m_selectableGroup;

	private ChoiceData m_data;

	/// <summary>
	/// The layout prefab the row was last given, so it is only replaced when the kind of choice
	/// changes.
	/// </summary>
	private CardContainerLayout m_layoutPrefab;

	private float m_autoContinueTimer;

	public AltCardBrowser Browser
	{
		get
		{
			return m_browser;
		}
	}

	public CardContainer Container
	{
		get
		{
			return m_browser.Container;
		}
	}

	public UISelectableGroup SelectableGroup
	{
		get
		{
			if (m_selectableGroup == null)
			{
				m_selectableGroup = GetComponent<UISelectableGroup>();
			}
			return m_selectableGroup;
		}
	}

	private void Update()
	{
		if (m_data != null && m_autoContinueTimer > 0f)
		{
			m_autoContinueTimer -= Time.deltaTime;
			if (m_autoContinueTimer <= 0f && m_data.continueAction != null && Container.Cards.Count > 0)
			{
				UISelectable selectable = Container.SelectableGroup.DefaultSelectable;
				if (selectable == null)
				{
					selectable = Container.Cards[0].Selectable;
				}
				m_data.continueAction(selectable);
			}
		}
	}

	/// <summary>
	/// Opens a choice: the cards are dealt in, and a_callback runs once they have all arrived.
	/// </summary>
	public void SetupChoice(ChoiceData a_data, System.Action a_callback = null)
	{
		m_data = a_data;
		CardContainer container = Container;
		if (a_data.clearExistingCards && container.Cards.Count > 0)
		{
			// All at once, so the row holds only the new cards from here on.
			Card.Discard(new CardBatchDeal.Data
			{
				Cards = new List<Card>(container.Cards),
				Interval = 0f
			});
		}
		CardContainerLayout layoutPrefab = a_data.gambit && m_gambitLayoutPrefab != null ? m_gambitLayoutPrefab : container.LayoutPrefab;
		CardContainerLayout currentPrefab = m_layoutPrefab != null ? m_layoutPrefab : container.LayoutPrefab;
		if (layoutPrefab != currentPrefab)
		{
			container.SetLayout(layoutPrefab);
			m_layoutPrefab = layoutPrefab;
		}
		container.HideSelection = a_data.hideSelection;

		for (int i = 0; i < a_data.cards.Count; i++)
		{
			Card card = a_data.cards[i];
			if (card.Container != container)
			{
				Card.Deal(card, container);
			}
			UISelectable selectable = card.Selectable;
			selectable.SelectAction = a_data.continueAction;
			selectable.CancelAction = a_data.cancelAction;
			selectable.CancelContextText = a_data.cancelText as StringLink;
		}

		UISelectableGroup cardGroup = container.SelectableGroup;
		cardGroup.ContextStringLibrary = a_data.contextStringLibrary;
		cardGroup.SelectContextText = a_data.continueText;
		cardGroup.CancelAction = a_data.fallthroughCancelAction;
		cardGroup.CancelContextText = a_data.fallthroughCancelText;
		cardGroup.TitleContextText = a_data.text;
		cardGroup.TitleContextParams = a_data.textArgs;
		if (a_data.cards.Count > 0)
		{
			cardGroup.DefaultSelectable = a_data.cards[0].Selectable;
		}

		AltCardBrowserLayout browserLayout = container.Layout as AltCardBrowserLayout;
		if (browserLayout != null)
		{
			browserLayout.CardCount = container.Cards.Count;
		}
		if (a_data.allowNavBar)
		{
			m_browser.AttachEvents();
		}
		if (m_transition != null)
		{
			m_transition.SetAutoShow();
		}
		m_autoContinueTimer = a_data.autoContinueTime;
		StartCoroutine(WaitForCards(a_data, a_callback));
	}

	private IEnumerator WaitForCards(ChoiceData a_data, System.Action a_callback)
	{
		yield return StartCoroutine(Container.WaitForCardTransitions());
		// A chance gambit keeps the selection blocked; its task selects after the shuffle.
		if (!a_data.gambit && m_data == a_data)
		{
			UISelectableGroup buttons = SelectableGroup;
			UISelection.UnlockGroup(buttons);
			if (UISelection.TrySetGroup(Container.SelectableGroup, false))
			{
				UISelection.LockGroup(buttons, buttons);
			}
		}
		if (a_callback != null)
		{
			a_callback();
		}
	}

	/// <summary>
	/// Closes the choice and returns the cards still in the row (they stay there). The cards lose
	/// the choice's actions. With a_hide the prompt, page buttons and choice display go too; without
	/// it they stay for a choice that follows at once.
	/// </summary>
	public List<Card> EndChoice(bool a_hide = false)
	{
		List<Card> cards = new List<Card>(Container.Cards);
		for (int i = 0; i < cards.Count; i++)
		{
			UISelectable selectable = cards[i].Selectable;
			selectable.SelectAction = null;
			selectable.CancelAction = null;
		}
		UISelectableGroup cardGroup = Container.SelectableGroup;
		cardGroup.CancelAction = null;
		Container.HideSelection = false;
		m_autoContinueTimer = 0f;
		m_data = null;
		if (a_hide)
		{
			cardGroup.TitleContextText = null;
			cardGroup.TitleContextParams = null;
			m_browser.DetachEvents();
			if (m_transition != null)
			{
				m_transition.SetAutoHide(false);
			}
		}
		return cards;
	}

	/// <summary>
	/// Shuffles the row in front of the player: a_count times a random card moves to a random
	/// place, each move taking 1 / a_speed seconds (no time at a speed of 0).
	/// </summary>
	public IEnumerator AnimatedShuffle(int a_count, float a_speed)
	{
		CardContainer container = Container;
		float duration = a_speed > 0f ? 1f / a_speed : 0f;
		for (int i = 0; i < a_count && container.Cards.Count > 1; i++)
		{
			int from = Random.Range(0, container.Cards.Count);
			int to = Random.Range(0, container.Cards.Count - 1);
			if (to >= from)
			{
				to++;
			}
			Card card = container.Cards[from];
			container.ReleaseCard(card);
			container.AcquireCard(card, to);
			container.RepositionCards(duration);
			yield return StartCoroutine(container.WaitForCardTransitions());
		}
	}
}
