/*
 * Restores default equipment as a chain of asynchronous card moves, where each callback starts the
 * next step. The shield is handled first, then each other selected type either queues its default
 * card to equip or queues its equipped cards to unequip. Queued unequips run one at a time, and
 * each card is reserved after it is removed. All reserved cards are then batch-dealt to the
 * reserve deck. After that, queued equips are unreserved and equipped one by one before the action
 * ends. The three lists are rebuilt on each execute and shared by all the callbacks.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System;
using System.Collections.Generic;
using UnityEngine;

[Name("Equip Default Equipment Task")]
public class EquipDefaultEquipmentTask : ActionTask
{
    /// <summary>
    /// Treated as bit flags: ModifyOthers ANDs each enum value against this mask, so several types
    /// can be selected together. The shield step ignores this mask.
    /// </summary>
    [SerializeField, HideInInspector] public BBParameter<Equipment.EquipmentType> m_equipmentType = new BBParameter<Equipment.EquipmentType>();
    /// <summary>
    /// Optional output. RecordUnequip appends to it only when its value exists, and this task never
    /// clears it, so entries add up across runs.
    /// </summary>
    [SerializeField, HideInInspector] public BBParameter<List<CardLink>> m_unequippedCards = new BBParameter<List<CardLink>>();
    /// <summary>
    /// Consumed from the front by NextUnequip.
    /// </summary>
    private List<EquipmentCard> m_cardsToUnequip;
    /// <summary>
    /// Filled by Reserve as each unequip completes, then dealt to the reserve deck as one batch.
    /// </summary>
    private List<Card> m_reservedCardsToDeal;
    /// <summary>
    /// Consumed from the front by NextUnreserve, which runs only after the reserve deal has
    /// finished.
    /// </summary>
    private List<EquipmentCard> m_cardsToEquip;

    protected override void OnExecute()
    {
        m_cardsToUnequip = new List<EquipmentCard>();
        m_reservedCardsToDeal = new List<Card>();
        m_cardsToEquip = new List<EquipmentCard>();

        // Starts the chain. Shield, others, unequips and equips follow strictly in that order
        // through callbacks.
        ModifyShield();
    }

    private void RecordUnequip(EquipmentCard a_card)
    {
        if (m_unequippedCards.value != null)
        {
            m_unequippedCards.value.Add(new CardLink(a_card));
        }
    }

    private void ModifyShield()
    {
        EquipmentCard newShieldCard = null;
        Inventory.Data inventory = Player.Instance.InventoryData;

        // A default shield is considered only after a one-handed setup. Otherwise the shield step
        // does nothing and flow moves straight on.
        if (inventory.LastHandedness == Handedness.OneHanded)
        {
            EquipmentCard cardToEquip = Inventory.GetDefaultCard(inventory, Equipment.EquipmentType.Shield);

            if (cardToEquip != null && !cardToEquip.IsEquipped)
            {
                newShieldCard = cardToEquip;
            }
        }

        if (newShieldCard != null)
        {
            EquipmentCard equippedCardToUnequip = Inventory.GetEquippedCard(inventory, Equipment.EquipmentType.Shield);

            // The shield being replaced is recorded but not queued in m_cardsToUnequip, because
            // SwapEquip is handed only the new card.
            RecordUnequip(equippedCardToUnequip);
            PlayerEquipment.SwapEquip(newShieldCard, DeckManager.Instance.InventoryContainer, OnModifyShieldComplete, 0.5f);
        }
        else
        {
            // Nothing to swap, so the next stage is entered synchronously.
            OnModifyShieldComplete(null, null);
        }
    }

    private void OnModifyShieldComplete(Card a_defaultShieldCard, CardContainer a_container)
    {
        ModifyOthers();
    }

    private void ModifyOthers()
    {
        Inventory.Data inventory = Player.Instance.InventoryData;
        Array enumValues = Enum.GetValues(typeof(Equipment.EquipmentType));

        for (int i = 0; i < enumValues.Length; i++)
        {
            Equipment.EquipmentType enumValue = (Equipment.EquipmentType)enumValues.GetValue(i);

            // If the mask holds both Weapon and Shield, only Weapon is processed here, because
            // Shield was already handled by ModifyShield.
            if (enumValue != Equipment.EquipmentType.Shield &&
                (enumValue & m_equipmentType.value) != 0)
            {
                EquipmentCard cardToEquip = null;

                if (enumValue == Equipment.EquipmentType.Weapon)
                {
                    // A weapon's default depends on the last handedness, not only on its type.
                    cardToEquip = Inventory.GetDefaultWeaponCard(inventory, inventory.LastHandedness);
                }
                else
                {
                    cardToEquip = Inventory.GetDefaultCard(inventory, enumValue);
                }

                // There are three outcomes. If the default is already equipped, nothing changes.
                // If the default is not equipped, it is queued and every equipped card of that
                // type is unequipped. If there is no default, every card of that type is
                // unequipped and the slot is left empty.
                bool shouldUnequipAll = false;

                if (cardToEquip != null)
                {
                    if (!cardToEquip.IsEquipped)
                    {
                        m_cardsToEquip.Add(cardToEquip);

                        shouldUnequipAll = true;
                    }
                }
                else
                {
                    shouldUnequipAll = true;
                }

                if (shouldUnequipAll)
                {
                    foreach (EquipmentCard equippedCard in Inventory.GetEquippedCards(Player.Instance.InventoryData, enumValue))
                    {
                        m_cardsToUnequip.Add(equippedCard);

                        RecordUnequip(equippedCard);
                    }
                }
            }
        }

        // Called only after every type is scanned, so all unequips finish before any equip starts.
        NextUnequip();
    }

    private void NextUnequip()
    {
        if (m_cardsToUnequip.Count > 0)
        {
            EquipmentCard card = m_cardsToUnequip[0];

            m_cardsToUnequip.RemoveAt(0);

            // Unequip's callback runs Reserve, and Reserve's callback runs NextUnequip, so the
            // next card is removed only after the previous one is reserved.
            PlayerEquipment.Unequip(card, false, (Card c, CardContainer cc) => { Reserve(c as EquipmentCard); }, 0.5f);
        }
        else
        {
            // The equip phase is reached only through this deal's QueueCallback, and it runs even
            // when nothing was unequipped. A copy of the list is dealt.
            var batchData = new CardBatchDeal.Data
            {
                Cards = new List<Card>(m_reservedCardsToDeal),
                ToContainer = DeckManager.Instance.ReserveDeck,
                QueueCallback = (CardBatchDeal.Data d) => { OnUnequipsComplete(); }
            };

            Card.Deal(batchData);
        }
    }

    private void Reserve(EquipmentCard a_card)
    {
        m_reservedCardsToDeal.Add(a_card);

        PlayerEquipment.Reserve(a_card, (Card c, CardContainer cc) => { NextUnequip(); });
    }

    private void OnUnequipsComplete()
    {
        NextUnreserve();
    }

    private void NextUnreserve()
    {
        if (m_cardsToEquip.Count > 0)
        {
            EquipmentCard cardToEquip = m_cardsToEquip[0];

            m_cardsToEquip.RemoveAt(0);

            // Unreserve's callback runs Equip, and Equip's callback returns here, so cards are
            // equipped one at a time in queue order.
            PlayerEquipment.Unreserve(cardToEquip, (Card c, CardContainer cc) => { Equip(c as EquipmentCard); });
        }
        else
        {
            OnEquipsComplete();
        }
    }

    private void Equip(EquipmentCard a_card)
    {
        PlayerEquipment.Equip(a_card, DeckManager.Instance.InventoryContainer, (Card c, CardContainer cc) => { NextUnreserve(); }, 0.5f);
    }

    private void OnEquipsComplete()
    {
        this.EndAction();
    }
}
