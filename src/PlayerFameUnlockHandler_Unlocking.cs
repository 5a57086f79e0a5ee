/*
 * Unlock half of the fame handler. It picks reserved cards whose required fame is newly reached,
 * attaches a listener component to each, pushes the fame menu and raises one fame-unlock card
 * event. Each listener plays the unlock effect and waits, then moves the card out of reserve. It
 * posts a voice trigger and activates the card before unsubscribing and reporting done.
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
    /// Seconds between the unlock effect starting and the card leaving the reserve.
    /// </summary>
    private const float UnlockDelay = 1.0f;

    private bool ApplyUnlocks(int a_currentFame, int a_prevFame, System.Action a_callback)
    {
        List<CardEventListener> listeners = new List<CardEventListener>();

        List<EquipmentCard> cards = Player.Instance.InventoryData.Reserve;
        for (int i = 0; i < cards.Count; i++)
        {
            EquipmentCard card = cards[i];
            // Only reserve cards are scanned, and only on an upward crossing: with required fame
            // 5, previous 4 and current 6 unlocks, while previous 5 does not.
            if (!m_unlockedCards.Contains(card) &&
                a_currentFame >= card.RequiredFame &&
                a_prevFame < card.RequiredFame)
            {
                CardEventListener listener = card.gameObject.AddComponent<CardEventListener>();
                listener.AddBinding<CardEventFameUnlock>();
                listener.OnHandleTrigger = DoOnFameUnlock;
                listeners.Add(listener);

                m_unlockedCards.Add(card);
                EventManager.Instance.Subscribe(listener);
            }
        }

        if (listeners.Count > 0)
        {
            // The menu is pushed here and again by NextAction when this returns true.
            MenuManager.Instance.Push(Menu);
            EventManager.Trigger<CardEventFameUnlock>((c) => { OnActionComplete(listeners, a_callback); });
            return (true);
        }

        return (false);
    }

    private void DoOnFameUnlock(EventListener a_listener, Agent a_agent, System.Action<bool> a_callback)
    {
        StartCoroutine(OnFameUnlock(a_listener, a_callback));
    }

    private IEnumerator OnFameUnlock(EventListener a_listener, System.Action<bool> a_callback)
    {
        EquipmentCard card = a_listener.GetComponent<EquipmentCard>();
        if (card != null)
        {
            card.TriggerEffect("fame_unlock");

            yield return new UnityEngine.WaitForSeconds(UnlockDelay);

            // put card back
            PlayerEquipment.Unreserve(card, (c, cc) => { OnUnreserve(c, a_listener, a_callback); });
            // Ends the coroutine; completion is reported later by the unreserve and activation
            // callbacks.
            yield break;
        }

        // otherwise, complete
        OnFameUnlockComplete(a_listener, a_callback);
    }

    private void OnUnreserve(Card a_card, EventListener a_listener, System.Action<bool> a_callback)
    {
        // Trigger fame stage reached on voice script.
        Voice.Instance.PostTrigger(Voice.Trigger.FameRequirementReached);
        // Activation is the last step: the listener completes only when activation calls back,
        // with this handler passed as the card processor owner.
        Card.Activate(a_card, this, (c) => { OnFameUnlockComplete(a_listener, a_callback); });
    }

    private void OnFameUnlockComplete(EventListener a_listener, System.Action<bool> a_callback)
    {
        EventManager.Unsubscribe(a_listener);
        a_callback(true);
    }
}
