/*
 * Lock half of the fame handler. It finds equipped and reserved cards whose required fame was met
 * before the change but not after it. It attaches a listener component to each and raises a single
 * fame-lock card event. Each listener plays the card's lock effect, waits, and moves an equipped
 * card into the reserve, then unsubscribes and reports done. When the event completes,
 * OnActionComplete destroys the listeners and resumes NextAction.
 */
using System.Collections;
using System.Collections.Generic;
using Fentera;
using NodeCanvas.Framework;

/// <summary>
/// Unlocks and locks cards based on Fame.
/// Cards locked in reserve will not be placed on UI
/// </summary>
public partial class PlayerFameUnlockHandler
{
    /// <summary>
    /// Seconds between the lock effect starting and the card being moved.
    /// </summary>
    private const float LockDelay = 1.0f;

    private bool ApplyLocks(int a_currentFame, int a_prevFame, System.Action a_callback)
    {
        List<CardEventListener> listeners = new List<CardEventListener>();

        foreach (EquipmentCard c in Player.Instance.InventoryData.EquippedCards)
        {
            CardEventListener listener = SubscribeLock(c, a_currentFame, a_prevFame);
            if (listener != null)
            {
                listeners.Add(listener);
            }
        }

        // Reserved cards are checked too, so a card that loses its requirement while already in
        // reserve is still recorded as locked and plays the effect.
        List<EquipmentCard> reservedCards = Player.Instance.InventoryData.Reserve;
        for (int i = 0; i < reservedCards.Count; i++)
        {
            CardEventListener listener = SubscribeLock(reservedCards[i], a_currentFame, a_prevFame);
            if (listener != null)
            {
                listeners.Add(listener);
            }
        }

        // True tells the caller to wait for a_callback; false means nothing locked and no event
        // was raised.
        if (listeners.Count > 0)
        {
            EventManager.Trigger<CardEventFameLock>((c) => { OnActionComplete(listeners, a_callback); });
            return (true);
        }

        return (false);
    }

    private CardEventListener SubscribeLock(EquipmentCard a_card, int a_currentFame, int a_prevFame)
    {
        // A card locks only on a downward crossing: with required fame 5, previous 6 and current 4
        // it qualifies, while previous 4 does not because it was already below.
        if (!m_lockedCards.Contains(a_card) &&
            a_currentFame < a_card.RequiredFame &&
            a_prevFame >= a_card.RequiredFame)
        {
            // The listener sits on the card's own game object, which is how OnFameLock finds the
            // card again through GetComponent.
            CardEventListener listener = a_card.gameObject.AddComponent<CardEventListener>();
            listener.AddBinding<CardEventFameLock>();
            listener.OnHandleTrigger = DoOnFameLock;

            EventManager.Instance.Subscribe(listener);

            m_lockedCards.Add(a_card);
            return (listener);
        }

        return (null);
    }

    private void DoOnFameLock(EventListener a_listener, Agent a_agent, System.Action<bool> a_callback)
    {
        StartCoroutine(OnFameLock(a_listener, a_callback));
    }

    private IEnumerator OnFameLock(EventListener a_listener, System.Action<bool> a_callback)
    {
        EquipmentCard card = a_listener.GetComponent<EquipmentCard>();
        if (card != null)
        {
            card.TriggerEffect("fame_lock");

            // wait a delay
            yield return new UnityEngine.WaitForSeconds(LockDelay);

            // if this card was equippped, unequip it first        
            if (card.IsEquipped)
            {
                // An equipped card goes through unequip and then reserve before the lock counts as
                // done; the same listener and callback are carried through each step.
                PlayerEquipment.Unequip(card, true, (c, cc) => { OnFameLock_OnUnequip(a_listener, c, a_callback); }, 0.5f);
            }
            else
            {
                OnFameLockComplete(a_listener, a_callback);
            }
            // Ends the coroutine so the completion call below does not run a second time.
            yield break;
        }

        // otherwise, complete
        OnFameLockComplete(a_listener, a_callback);
    }

    private void OnFameLock_OnUnequip(IEventListener a_listener, Card a_card, System.Action<bool> a_callback)
    {
        PlayerEquipment.Reserve(a_card as EquipmentCard, (c, cc) => { OnFameLock_OnReserve(a_listener, a_card, a_callback); });
    }

    private void OnFameLock_OnReserve(IEventListener a_listener, Card a_card, System.Action<bool> a_callback)
    {
        OnFameLockComplete(a_listener, a_callback);
    }

    private void OnFameLockComplete(IEventListener a_listener, System.Action<bool> a_callback)
    {
        // Unsubscribing before reporting keeps the listener from handling the event again; the
        // component itself is destroyed later in OnActionComplete.
        EventManager.Unsubscribe(a_listener);
        a_callback(true);
    }
}
