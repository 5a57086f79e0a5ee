/*
 * State for picking equipment for the loadout's active slot. Entering it pushes other slots back,
 * expands the active slot, and moves and locks selection into its card group. Hovering offers
 * inspect and a trait summary. Selecting a card equips it and pops the state.
 */
using UnityEngine;

public class UIBossLoadoutState_SelectEquipment : UIBossLoadoutState
{
	[SerializeField]
	private StringLink m_inspectButtonText;
	[SerializeField]
	private PanelAlphaTween m_inventorySummaryTween;
	[SerializeField]
	private HoverCardTraitSummary m_traitSummary;

	protected override void TransitionIn()
	{
		var activeSlot = Loadout.ActiveSlot;
		foreach (var slot in Loadout.Slots)
		{
			if (slot != activeSlot)
			{
				slot.PushBack();
			}
		}

		activeSlot.Expand();
		activeSlot.Browser.OnPageItemSelected += OnCardSelected;
		// Cancel pops the state just as a finished equip does; the bool is not used.
		Loadout.SelectableGroup.CancelAction = (s) => { Back(false); };

		var cardGroup = activeSlot.Container.SelectableGroup;
		// Expects the active slot to hold at least one card, because Cards[0] is read.
		cardGroup.DefaultSelectable = activeSlot.Container.Cards[0].Selectable;
		cardGroup.OnChildHoveredEvent += OnCardHovered;
		cardGroup.enabled = true;

		// The group is unlocked, cleared and set as current before it is locked, so selection
		// starts fresh inside it.
		UISelection.UnlockGroup(cardGroup);
		UISelection.TryClearGroup(cardGroup);
		UISelection.TrySetGroup(cardGroup, false);
		UISelection.LockGroup(cardGroup, Loadout.SelectableGroup);

		m_inventorySummaryTween.Show(0f);

		base.TransitionIn();
	}

	protected override void TransitionOut()
	{
		// Assigning null removes every handler on this event, not only OnCardSelected.
		Loadout.ActiveSlot.Browser.OnPageItemSelected = null;
		Loadout.SelectableGroup.CancelAction = null;

		var cardGroup = Loadout.ActiveSlot.Container.SelectableGroup;
		cardGroup.OnChildHoveredEvent -= OnCardHovered;
		cardGroup.enabled = false;

		m_inventorySummaryTween.SnapHide();

		base.TransitionOut();
	}

	private void OnCardSelected(UISelectable a_selectable)
	{
		var card = a_selectable.GetComponent<EquipmentCard>();
		// Back is given to LoadoutEquipment as the callback that hides the summary and pops this
		// state.
		Loadout.LoadoutEquipment(card, Back);
	}

	private void Back(bool a_equipped)
	{
		m_traitSummary.Transition.SetAutoHide(true);
		Loadout.StateMachine.Pop();
	}

	private void OnCardHovered(UISelectableGroup a_group, UISelectable a_selectable, bool a_hovered)
	{
		// Hovering a fallthrough selectable counts as an unhover: the inspect button is cleared
		// and the summary is hidden.
		if (a_hovered && !a_selectable.IsFallthrough)
		{
			var button = new NavBarButton.Data();
			button.Action = Inspect;
			button.Text = m_inspectButtonText;
			button.AlternateInputButton = InputButton.Inspect;

			Loadout.NavBar.SetF2Button(button);

			var activeSlot = Loadout.ActiveSlot;
			var card = a_selectable.GetComponent<Card>();
			// The trait summary shows only for seen cards that are not placed in the side bar.
			if (activeSlot.Browser.Layout.GetCardLocation(card, activeSlot.Container.Cards) != CardContainer.Location.SideBar && Card.IsSeen(card, ProfileManager.Instance.Profile))
			{
				m_traitSummary.Set(a_selectable.GetComponent<Card>());
				m_traitSummary.Transition.SetAutoShow();
			}
			else
			{
				m_traitSummary.Transition.SetAutoHide(true);
			}
		}
		else
		{
			Loadout.NavBar.ClearF2Button();
			m_traitSummary.Transition.SetAutoHide(true);
		}
	}

	private void Inspect(UISelectable a_selectable)
	{
		var card = a_selectable.GetComponent<Card>();
		// When a container is selected instead of a card, its first card is inspected, and an
		// empty container does nothing.
		if (card == null)
		{
			var container = a_selectable.GetComponent<CardContainer>();
			if (container.Cards.Count == 0)
			{
				return;
			}

			card = container.Cards[0];
		}

		MenuManager.Instance.Push(Loadout.InspectMenu);
		UI2D.Instance.PrimaryNavBar.ClearF2Button();

		var params_ = new CardZoom.ZoomData()
		{
			Card = card,
			CancelAction = OnInspectCancel,
			CancelText = Loadout.SelectableGroup.CancelContextText,
			Position = CardZoom.PositionType.FarLeft,
			InfoPanel = Loadout.InspectCardInfoPanel,
			LayoutPrefab = Loadout.ZoomLayoutPrefab
		};

		UISelection.BlockSelection(a_selectable);
		UI3D.Instance.CardZoom.Zoom(params_);
	}

	private void OnInspectCancel(Card a_card)
	{
		MenuManager.Instance.Pop(Loadout.InspectMenu.Priority);

		a_card.Back(null, true);

		var activeSlot = Loadout.ActiveSlot;
		if (activeSlot != null)
		{
			activeSlot.Container.RepositionCards(0.35f);
		}

		// Selection goes back to the card's own group under the loadout lock, and the inspected
		// card is hovered again.
		UISelection.UnlockHoveredObject(Loadout.SelectableGroup);
		UISelection.UnlockGroup(Loadout.SelectableGroup);
		UISelection.TrySetGroup(a_card.Container.SelectableGroup, false);
		UISelection.LockGroup(Loadout.SelectableGroup, Loadout.SelectableGroup);
		UISelection.TryHover(a_card.Selectable);
	}
}
