using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The boss loadout state of choosing a slot. The cards to choose from (the player's equipment,
/// made once per challenge) are dealt into their slots; selecting a slot expands it.
/// </summary>
public class UIBossLoadoutState_Category : UIBossLoadoutState
{
    private static readonly List<EquipmentCard> s_cardPool = new List<EquipmentCard>();

    /// <summary>
    /// Drops the cards made for the loadout, for a new challenge.
    /// </summary>
    public static void ClearCardPool()
    {
        foreach (EquipmentCard card in s_cardPool)
        {
            if (card != null)
                Destroy(card.gameObject);
        }
        s_cardPool.Clear();
    }

    public override void OnOpen()
    {
        Loadout.ActiveSlot = null;
    }

    protected override void TransitionIn()
    {
        if (s_cardPool.Count == 0)
        {
            foreach (UIBossLoadout.SlotEntry entry in Loadout.SlotEntries)
            {
                foreach (Card card in Player.Instance.DeckCardSet.Cards)
                {
                    EquipmentCard equipment = card as EquipmentCard;
                    if (equipment != null && equipment.EquipmentCategory == entry.Type)
                        s_cardPool.Add((EquipmentCard)Card.Create(equipment, entry.Slot.Container, true));
                }
            }
        }

        foreach (UIInventorySlot slot in Loadout.Slots)
        {
            UIInventorySlot chosen = slot;
            slot.BringForward(null);
            slot.Retract();
            slot.Container.Selectable.SelectAction = s => Choose(chosen);
        }

        UISelection.UnlockGroup(Loadout.SelectableGroup);
        if (UISelection.TrySetGroup(Loadout.SelectableGroup))
            UISelection.LockGroup(Loadout.SelectableGroup);

        base.TransitionIn();
    }

    protected override void TransitionOut()
    {
        foreach (UIInventorySlot slot in Loadout.Slots)
            slot.Container.Selectable.SelectAction = null;

        base.TransitionOut();
    }

    private void Choose(UIInventorySlot a_slot)
    {
        Loadout.ActiveSlot = a_slot;
        Loadout.StateMachine.Push<UIBossLoadoutState_SelectEquipment>();
    }
}
