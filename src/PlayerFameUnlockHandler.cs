/*
 * Responds to fame changes by locking cards whose fame requirement is no longer met. It also
 * unlocks reserved cards whose requirement is newly met, showing the fame unlock menu while either
 * kind of batch runs. On a fame modify event it recovers the previous fame. NextAction then loops:
 * locks first, then unlocks, with each batch calling NextAction again when it finishes. The locked
 * and unlocked lists stop a card being handled twice within one change. When nothing is left they
 * are cleared, the menu is popped and the event callback gets true.
 */
using System.Collections.Generic;
using Fentera;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// Unlocks and locks cards based on Fame.
/// Cards locked in reserve will not be placed on UI
/// </summary>
public partial class PlayerFameUnlockHandler : MonoBehaviour, ICardProcessorOwner
{
    // ---------------
    // FIELDS
    // ---------------

    [SerializeField]
    private EventListener m_onModifyFameListener;

    private bool m_menuPushed = false;

    private CardProcessor m_cardProcessor = new CardProcessor();

    private List<EquipmentCard> m_unlockedCards = new List<EquipmentCard>();
    
    private List<EquipmentCard> m_lockedCards = new List<EquipmentCard>();

    // ---------------
    // PROPERTIES
    // ---------------

    private Menu Menu
    {
        get
        {
            return (MenuManager.Instance.FameUnlockMenu);
        }
    }

    public CardProcessor CardProcessor
    {
        get
        {
            return (m_cardProcessor);
        }
    }

    // ---------------
    // MONOBEHAVIOUR METHODS
    // ---------------

    private void Start()
    {
        // The listener is subscribed only when an event manager exists; otherwise fame changes are
        // never handled here.
        if (EventManager.Instance != null)
        {
            m_onModifyFameListener.Init();
            m_onModifyFameListener.OnHandleTrigger = OnModifyFame;
            EventManager.Instance.Subscribe(m_onModifyFameListener);
        }
    }

    private void Update()
    {
        // The card processor is ticked once per frame from here.
        m_cardProcessor.Update();
    }

    // ---------------
    // METHODS
    // ---------------

    private void OnModifyFame(EventListener a_eventListener, Agent a_agent, System.Action<bool> a_callback)
    {
        StatModification<int> mod = a_agent.Component as StatModification<int>;

        int currentFame = Player.Instance.Fame.Get();
        // Previous fame is taken as current minus diff: current 7 with a diff of 3 gives 4, so
        // requirements of 5 to 7 count as newly reached.
        int prevFame = currentFame - mod.Diff;

        NextAction(currentFame, prevFame, a_callback);
    }

    // if stack was pushed for unlocks, call it again
    private void NextAction(int a_currentFame, int a_prevFame, System.Action<bool> a_callback)
    {
        // When a batch starts, the menu is pushed and this method returns; that batch's completion
        // calls NextAction again with the same values. Cards already recorded are skipped, so a
        // later pass finds nothing and falls through.
        if (ApplyLocks(a_currentFame, a_prevFame, () => { NextAction(a_currentFame, a_prevFame, a_callback); }))
        {
            MenuManager.Instance.Push(this.Menu);
            return;
        }

        if (ApplyUnlocks(a_currentFame, a_prevFame, () => { NextAction(a_currentFame, a_prevFame, a_callback); }))
        {
            MenuManager.Instance.Push(this.Menu);
            return;
        }

        // pop this menu off its stack
        MenuStack stack = MenuManager.Instance.GetStack(Menu.Priority);
        // Each batch pushes the menu, and unlock batches push it twice, so it can sit on top of
        // the stack several times and is popped until it is gone.
        while (stack.CurrentMenu() == this.Menu)
        {
            MenuManager.Instance.Pop(Menu.Priority);
        }

        // The guard lists are cleared only after both phases finish, so they stay valid across
        // every re-entered pass of this change.
        this.m_unlockedCards.Clear();
        this.m_lockedCards.Clear();

        if (a_callback != null)
        {
            a_callback(true);
        }
    }

    /// <summary>
    /// Destroys the listener components added to cards for a batch, then resumes the NextAction
    /// chain through the callback.
    /// </summary>
    private void OnActionComplete(List<CardEventListener> a_listeners, System.Action a_callback)
    {
        if (a_listeners.Count > 0)
        {
            for (int i = a_listeners.Count - 1; i >= 0; i--)
            {
                Destroy(a_listeners[i]);
            }
        }

        if (a_callback != null)
        {
            a_callback();
        }
    }
}
