using System;
using Fentera;
using NodeCanvas.Framework;

/// <summary>
/// Moves the player's equipment cards between worn, reserved and out of play: each call brings the
/// player's inventory data up to date, deals the card where it goes and raises the equipment
/// events, then calls back with the card and its container. A card is worn in the inventory
/// container and reserved in the reserve deck unless a container is given.
/// </summary>
public static class PlayerEquipment
{
    private const float k_dealDuration = 0.5f;

    public static void Equip(EquipmentCard a_card, CardContainer a_container, float a_duration)
    {
        Equip(a_card, a_container, null, a_duration);
    }

    public static void Equip(EquipmentCard a_card, CardContainer a_container, Action<Card, CardContainer> a_callback, float a_duration)
    {
        Equip(a_card, a_container, null, null, a_callback, a_duration);
    }

    /// <summary>
    /// Equipping a weapon also moves the shield: a weapon that takes both hands sends the worn
    /// shield (from a_shieldContainer) to the reserve, and one that leaves a hand free puts the
    /// last shield back on, into a_shieldTargetContainer.
    /// </summary>
    public static void Equip(EquipmentCard a_card, CardContainer a_container, CardContainer a_shieldContainer, CardContainer a_shieldTargetContainer, Action<Card, CardContainer> a_callback)
    {
        Equip(a_card, a_container, a_shieldContainer, a_shieldTargetContainer, a_callback, k_dealDuration);
    }

    /// <summary>
    /// Puts a_card on in place of the card of its category that is worn now, which goes to the
    /// reserve.
    /// </summary>
    public static void SwapEquip(EquipmentCard a_card, CardContainer a_container, Action<Card, CardContainer> a_callback, float a_duration)
    {
        Inventory.Data data = Player.Instance.InventoryData;
        EquipmentCard worn = Inventory.GetEquippedCard(data, a_card.EquipmentCategory);
        if (worn != null && worn != a_card)
        {
            Inventory.Unequip(data, worn);
            Inventory.Reserve(data, worn);
            Card.Deal(worn, DeckManager.Instance.ReserveDeck, a_duration);
            EventManager.Trigger<SimpleEventOnEquipmentCardUnequipped>(Agent.Make(worn), null);
        }

        if (Inventory.IsReserved(data, a_card))
        {
            Inventory.Unreserve(data, a_card);
        }

        Equip(a_card, a_container, null, null, a_callback, a_duration);
    }

    public static void Unequip(EquipmentCard a_card, bool a_equipReplacement, Action<Card, CardContainer> a_callback)
    {
        Unequip(a_card, a_equipReplacement, a_callback, k_dealDuration);
    }

    /// <summary>
    /// Takes a_card off; it stays where it lies for the caller to move on. With
    /// a_equipReplacement the best card of the same category in the reserve is put on in its
    /// place.
    /// </summary>
    public static void Unequip(EquipmentCard a_card, bool a_equipReplacement, Action<Card, CardContainer> a_callback, float a_duration)
    {
        Inventory.Data data = Player.Instance.InventoryData;
        CardContainer container = a_card.Container;
        Inventory.Unequip(data, a_card);

        EventManager.Trigger<SimpleEventOnEquipmentCardUnequipped>(Agent.Make(a_card), a => 
        {
            EquipmentCard replacement = a_equipReplacement ? Inventory.GetBestReplacement(data, a_card.EquipmentCategory) : null;
            if (replacement != null)
            {
                Inventory.Unreserve(data, replacement);
                Equip(replacement, container, null, null, (c, cc) => Callback(a_callback, a_card), a_duration);
            }
            else
            {
                Callback(a_callback, a_card);
            }
        });
    }

    public static void Reserve(EquipmentCard a_card, CardContainer a_container)
    {
        Reserve(a_card, a_container, null, k_dealDuration);
    }

    public static void Reserve(EquipmentCard a_card, Action<Card, CardContainer> a_callback)
    {
        Reserve(a_card, null, a_callback, k_dealDuration);
    }

    /// <summary>
    /// Adds a_card to the reserve and deals it to a_container, the reserve deck when null.
    /// </summary>
    public static void Reserve(EquipmentCard a_card, CardContainer a_container, Action<Card, CardContainer> a_callback, float a_duration)
    {
        Inventory.Reserve(Player.Instance.InventoryData, a_card);
        Card.Deal(a_card, a_container != null ? a_container : DeckManager.Instance.ReserveDeck, a_duration, a_callback);
    }

    public static void Unreserve(EquipmentCard a_card, Action<Card, CardContainer> a_callback)
    {
        Unreserve(a_card, null, a_callback);
    }

    /// <summary>
    /// Takes a_card out of the reserve, and deals it to a_container when one is given.
    /// </summary>
    public static void Unreserve(EquipmentCard a_card, CardContainer a_container, Action<Card, CardContainer> a_callback)
    {
        Inventory.Unreserve(Player.Instance.InventoryData, a_card);
        if (a_container != null)
        {
            Card.Deal(a_card, a_container, k_dealDuration, a_callback);
        }
        else
        {
            Callback(a_callback, a_card);
        }
    }

    private static void Equip(EquipmentCard a_card, CardContainer a_container, CardContainer a_shieldContainer, CardContainer a_shieldTargetContainer, Action<Card, CardContainer> a_callback, float a_duration)
    {
        Inventory.Data data = Player.Instance.InventoryData;
        Inventory.Equip(data, a_card);

        if (a_card.EquipmentCategory == Equipment.EquipmentType.Weapon)
        {
            UpdateShield(data, a_shieldContainer, a_shieldTargetContainer, a_duration);
        }

        CardContainer container = a_container != null ? a_container : DeckManager.Instance.InventoryContainer;
        Card.Deal(a_card, container, a_duration, (c, cc) =>
        {
            EventManager.Trigger<SimpleEventOnEquipmentCardEquipped>(Agent.Make(c), a => Callback(a_callback, c));
        });
    }

    private static void UpdateShield(Inventory.Data a_data, CardContainer a_shieldContainer, CardContainer a_shieldTargetContainer, float a_duration)
    {
        EquipmentCard shield = Inventory.GetEquippedCard(a_data, Equipment.EquipmentType.Shield);
        if (!Inventory.CanEquipShield(a_data))
        {
            // The shield stays the last shield, to come back with a one-handed weapon.
            if (shield != null)
            {
                Inventory.Unequip(a_data, shield);
                Inventory.Reserve(a_data, shield);
                Card.Deal(shield, DeckManager.Instance.ReserveDeck, a_duration);
                EventManager.Trigger<SimpleEventOnEquipmentCardUnequipped>(Agent.Make(shield), null);
            }
        }
        else if (shield == null && a_data.LastShield != null && a_data.LastShield.Card != null && Inventory.IsReserved(a_data, a_data.LastShield.Card))
        {
            EquipmentCard lastShield = a_data.LastShield.Card;
            Inventory.Unreserve(a_data, lastShield);
            Inventory.Equip(a_data, lastShield);
            CardContainer container = a_shieldTargetContainer != null ? a_shieldTargetContainer : (a_shieldContainer != null ? a_shieldContainer : DeckManager.Instance.InventoryContainer);
            Card.Deal(lastShield, container, a_duration);
            EventManager.Trigger<SimpleEventOnEquipmentCardEquipped>(Agent.Make(lastShield), null);
        }
    }

    private static void Callback(Action<Card, CardContainer> a_callback, Card a_card)
    {
        if (a_callback != null)
        {
            a_callback(a_card, a_card.Container);
        }
    }
}
