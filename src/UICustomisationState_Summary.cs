/*
 * Summary state that lists the slots. On enter it turns on each slot's selectable and collider and
 * wires selection to open the carousel for that slot. It also makes the first slot the default,
 * sets and locks the group, and puts a play action on the nav bar's F3 button. Choosing a slot
 * stores it as ActiveSlot before switching to the carousel state, which reads that value. Exit
 * undoes these steps, and the play action clears and blocks the group before triggering
 * customisation completion.
 */
using System.Linq;
using UnityEngine;

public class UICustomisationState_Summary : UICustomisationState
{
    [SerializeField]
    private StringLink m_playButtonText;

    protected override void TransitionIn()
    {
        // Unlocks the slot group and blocks its selection before the base transition; OnEnter
        // later sets and locks it again.
        UISelection.UnlockGroup(UICustomisation.SelectableGroup);
        UISelection.BlockSelection(UICustomisation.SelectableGroup);
        base.TransitionIn();
    }

    protected override void OnEnter()
	{
		base.OnEnter();
		UISelectableGroup selGroup = UICustomisation.SelectableGroup;
        selGroup.SelectAction = null;

        foreach (UICustomisationSlot slot in UICustomisation.Slots)
        {
            var selectedSlot = slot; // Copy slot here.  Otherwise we will have a potential null reference because we are referencing function->variable->loop rather than loop->function->variable

            selectedSlot.Selectable.enabled = true;
            // The lambda uses the per-iteration copy, so each slot's action opens that slot.
            selectedSlot.Selectable.SelectAction = s => OnSlotSelected(selectedSlot);
            selectedSlot.Selectable.CancelAction = null;
            // Added on every enter and removed in OnExit, so enters and exits must pair or the
            // handler is subscribed twice.
            selectedSlot.Selectable.OnHoverEvent += OnSlotHovered;


            BoxCollider slotCollider = selectedSlot.Selectable.GetComponent<BoxCollider>();
            slotCollider.enabled = true;
        }


        selGroup.FallthroughSelectable.SelectAction = null;
        selGroup.FallthroughSelectable.CancelAction = null;
        // First() throws if there are no slots, so at least one slot is required.
        UISelectable defaultSelectable = UICustomisation.Slots.First().Selectable;
        selGroup.DefaultSelectable = defaultSelectable;
        UISelection.UnlockGroup(selGroup);
        // The group is locked only when TrySetGroup succeeds.
        if (UISelection.TrySetGroup(selGroup))
		{
			UISelection.LockGroup(selGroup);
		}

        SelectionNavBar primaryNavBar = UI2D.Instance.PrimaryNavBar;

        NavBarButton.Data navButtonDataF3 = new NavBarButton.Data()
        {
            Action = OnCompletePress,
            Text = m_playButtonText
        };

        primaryNavBar.SetF3Button(navButtonDataF3);

    }

    protected override void OnExit()
    {
        base.OnExit();
        UISelectableGroup selGroup = UICustomisation.SelectableGroup;
        
        selGroup.FallthroughSelectable.CancelAction = null;

        foreach (UICustomisationSlot slot in UICustomisation.Slots)
        {
            var selectedSlot = slot;
            // Turning off both the selectable and its collider keeps slots from being picked while
            // another state runs.
            selectedSlot.Selectable.enabled = false;
            selectedSlot.Selectable.SelectAction = null;
            selectedSlot.Selectable.OnHoverEvent -= OnSlotHovered;

            BoxCollider slotCollider = selectedSlot.Selectable.GetComponent<BoxCollider>();
            slotCollider.enabled = false;
        }

        UISelection.UnlockGroup(UICustomisation.SelectableGroup);
        // Clears the group's selection and hover state as well as unlocking it.
        UISelection.TryClearGroup(UICustomisation.SelectableGroup);
        UISelection.TryClearHover(UICustomisation.SelectableGroup);

        UI2D.Instance.PrimaryNavBar.ClearF3Button();
    }

    private void OnCompletePress(UISelectable a_selection)
    {
        TryStartGame();
    }

    private void TryStartGame()
    {
        // Clearing and blocking the group and removing the F3 button before completion keep
        // another press from starting it twice.
        UISelection.UnlockGroup(UICustomisation.SelectableGroup);
        UISelection.TryClearGroup(UICustomisation.SelectableGroup);
        UISelection.TryClearHover(UICustomisation.SelectableGroup);

        UISelection.BlockSelection(UICustomisation.SelectableGroup);

        SelectionNavBar primaryNavBar = UI2D.Instance.PrimaryNavBar;
        primaryNavBar.ClearF3Button();

        UICustomisation.TriggerCustomisationComplete();
    }

    private void OnSlotSelected(UICustomisationSlot a_slot)
    {
        // Must be set before the switch, because the carousel state reads ActiveSlot's CardType to
        // choose which cards to deal.
        UICustomisation.ActiveSlot = a_slot;
        UICustomisation.SetActiveState<UICustomisationState_ChooseCarousel>();
    }

    private void OnSlotHovered(UISelectable a_selectable, bool a_hovered)
    {
    }
}
