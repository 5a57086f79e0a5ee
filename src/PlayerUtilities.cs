using System;
using Fentera;
using NodeCanvas.Framework;

/// <summary>
/// Takes the player's utility cards off.
/// </summary>
public static class PlayerUtilities
{
    /// <summary>
    /// Removes a_card from the player's utilities and raises the utility event; the card stays
    /// where it lies for the caller to move on.
    /// </summary>
    public static void Unequip(UtilityCard a_card, Action<Card, CardContainer> a_callback)
    {
        Utilities.Remove(Player.Instance.UtilitiesData, a_card);

        EventManager.Trigger<SimpleEventOnUtilityCardUnequipped>(Agent.Make(a_card), a =>
        {
            if (a_callback != null)
            {
                a_callback(a_card, a_card.Container);
            }
        });
    }
}
