/*
 * Action that, in Apply mode, wraps each of the player's companion-card event listeners bound to a
 * minigame event type in a Listener. That Listener registers with the EventManager and attaches
 * CheckCondition to the wrapped listener's external conditions; Revert mode removes both and
 * clears the list. The wrappers live in an AloneTaskHelper component on the owner GameObject,
 * which is how Revert and CheckCondition find them. CheckCondition reports a wrapped listener as
 * passing only while its wrapper's CanTrigger is running, when IgnoreCondition is briefly true.
 */
using System;
using System.Linq;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;


[Serializable]
[Name("Alone")]
[Category("Bespoke")]
public class AloneTask : ActionTask
{
    [Serializable]
    public enum Mode
    {
        Apply = 0,
        Revert,
    }

    [SerializeField, HideInInspector]
    public Mode m_mode;

    /// <summary>
    /// Null when the task has no owner system or its baseObject is not a Component; Apply and
    /// Revert then do nothing, and CheckCondition returns false.
    /// </summary>
    private GameObject OwnerGameObject
    {
        get
        {
            if (ownerSystem != null)
            {
                Component ownerComponent = ownerSystem.baseObject as Component;
                if (ownerComponent != null)
                    return ownerComponent.gameObject;
            }

            return null;
        }
    }

    protected override void OnExecute()
    {
        switch (m_mode)
        {
            case Mode.Apply:
                Apply();
                break;
            case Mode.Revert:
                Revert();
                break;
            default:
                throw new System.NotSupportedException();
        }

        EndAction();
    }

    private void Apply()
    {
        CompanionCard companionCard = Player.Instance.CompanionCard;
        if (companionCard == null)
            return;

        GameObject ownerGO = OwnerGameObject;
        if (ownerGO == null)
            return;

        AloneTaskHelper taskHelper = ownerGO.GetComponent<AloneTaskHelper>();
        // The helper is created on the first Apply and reused afterwards, so a second Apply
        // without a Revert appends a second set of wrappers.
        if (taskHelper == null)
            taskHelper = ownerGO.AddComponent<AloneTaskHelper>();

        Type minigameEventType = typeof(Fentera.IMinigameEvent);

        var eventListeners = companionCard.EventListeners;
        for (int i = 0; i < eventListeners.Count; i++)
        {
            Fentera.EventListener eventListener = eventListeners[i];

            // Only listeners with at least one binding whose event type is IMinigameEvent or
            // implements it are wrapped; the others are left untouched.
            bool canIgnoreCondition = eventListener.EventBindings.Any(b => minigameEventType.IsAssignableFrom(b.EventType));
            if (canIgnoreCondition)
            {
                // CheckCondition is bound to this task and, when called, finds the matching
                // wrapper by reference in the helper's list.
                Listener listener = new Listener(this, eventListener, CheckCondition);
                listener.Subscribe();
                taskHelper.Listeners.Add(listener);
            }
        }
    }

    private void Revert()
    {
        GameObject ownerGO = OwnerGameObject;
        if (ownerGO != null)
        {
            AloneTaskHelper taskHelper = ownerGO.GetComponent<AloneTaskHelper>();
            if (taskHelper != null)
            {
                var listeners = taskHelper.Listeners;
                for (int i = 0; i < listeners.Count; i++)
                {
                    Listener listener = listeners[i];
                    listener.Unsubscribe();
                }

                // Clearing after unsubscribing leaves the helper empty, so a later Apply starts
                // fresh; the component itself stays on the GameObject.
                listeners.Clear();
            }
        }
    }

    private bool CheckCondition(Fentera.EventListener a_eventListener)
    {
        GameObject ownerGO = OwnerGameObject;
        if (ownerGO == null)
            return false;

        AloneTaskHelper taskHelper = ownerGO.GetComponent<AloneTaskHelper>();
        if (taskHelper == null)
            return false;

        var listeners = taskHelper.Listeners;
        for (int i = 0; i < listeners.Count; i++)
        {
            Listener listener = listeners[i];
            // The first wrapper holding this same listener instance decides the result.
            if (listener.EventListener == a_eventListener)
                return listener.IgnoreCondition;
        }

        // A listener with no wrapper in the helper is allowed to pass.
        return true;
    }

    public class Listener : Fentera.IEventListener
    {
        public Listener(AloneTask a_owner, Fentera.EventListener a_eventListener, Fentera.EventListener.ConditionDelegate a_condition)
        {
            m_owner = a_owner;
            m_eventListener = a_eventListener;
            m_condition = a_condition;
        }

        private AloneTask m_owner;
        private Fentera.EventListener m_eventListener;
        private Fentera.EventListener.ConditionDelegate m_condition;
        private bool m_ignoreCondition;

        public Fentera.EventListener EventListener => m_eventListener;

        public bool IgnoreCondition => m_ignoreCondition;

        public void Subscribe()
        {
            m_eventListener.ExternalConditions.Add(m_condition);
            Fentera.EventManager.Instance.Subscribe(this);
        }

        public void Unsubscribe()
        {
            m_eventListener.ExternalConditions.Remove(m_condition);
            Fentera.EventManager.Unsubscribe(this);
        }

        // IEventListener

        public GameObject GameObject => m_owner.ownerSystem.agent.gameObject;

        public System.Collections.Generic.List<Fentera.EventListener.EventBinding> EventBindings => m_eventListener.EventBindings;

        public bool IsSilent(NodeCanvas.Framework.Agent a_agent) => m_eventListener.IsSilent(a_agent);

        public bool CanTrigger(NodeCanvas.Framework.Agent a_agent)
        {
            // The flag is true only for the length of the wrapped CanTrigger call, so
            // CheckCondition, if consulted during it, returns true for this listener and false at
            // other times.
            m_ignoreCondition = true;
            bool canTrigger = m_eventListener.CanTrigger(a_agent);
            m_ignoreCondition = false;

            return canTrigger;
        }

        /// <summary>
        /// Performs no action of its own and reports success to the caller at once.
        /// </summary>
        public void Trigger(NodeCanvas.Framework.Agent a_agent, IEventTriggerContext a_context, Action<bool> a_callback)
        {
            a_callback(true);
        }
    }
}
