using System;
using System.Collections.Generic;
using Fentera;
using NodeCanvas.Framework;

/// <summary>
/// Takes the player's blessings and curses off.
/// </summary>
public static class PlayerModifiers
{
    /// <summary>
    /// Removes a_card's entry from the player's blessings or curses and raises the modifier event;
    /// the card stays where it lies for the caller to move on.
    /// </summary>
    public static void Unequip(ModifierCard a_card, Action<Card, CardContainer> a_callback)
    {
        Modifiers.Data data = Player.Instance.ModifiersData;
        if (!Remove(data.Blessings, a_card))
        {
            Remove(data.Curses, a_card);
        }

        EventManager.Trigger<SimpleEventOnModifierCardUnequipped>(Agent.Make(a_card), a =>
        {
            if (a_callback != null)
            {
                a_callback(a_card, a_card.Container);
            }
        });
    }

    private static bool Remove(List<Modifiers.ModifierData> a_modifiers, ModifierCard a_card)
    {
        for (int i = 0; i < a_modifiers.Count; i++)
        {
            if (a_modifiers[i].Card == a_card)
            {
                a_modifiers.RemoveAt(i);
                return true;
            }
        }
        return false;
    }
}
