/*
 * Runs a condition-gated pair of apply and revert actions on a component in response to game
 * events. Four Listener objects wrap the serialized event bindings. Subscribe registers the attach
 * and detach listeners. Attach swaps the attach listener for the apply and revert listeners, and
 * Detach swaps them back and reverts every outstanding application. m_applyCounter is the shared
 * state: Apply raises it, Revert lowers it, and it gates CanApply, CanRevert and Detach. Reverts
 * started by Detach are queued and run one at a time from Update.
 */
using Fentera;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Serialization;
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Narrows MetaModifier&lt;T&gt; to card components and adds no members of its own.
/// </summary>
public abstract class CardMetaModifier<T> : MetaModifier<T> where T : Card
{
}

public class EquipmentCardMetaModifier : CardMetaModifier<EquipmentCard>
{
    /// <summary>
    /// Starts from the base list, which MetaModifier builds fresh on every read, so the equipped
    /// event types added here never pile up across reads.
    /// </summary>
    public override List<Type> DefaultAttachEventTypes
    {
        get
        {
            List<Type> types = base.DefaultAttachEventTypes;
            types.Add(typeof(SimpleEventOnEquipmentCardEquipped));
            types.Add(typeof(CardEventOnEquipmentCardEquipped));
            return types;
        }
    }
    
    /// <summary>
    /// Same pattern for detaching, adding the unequipped event types.
    /// </summary>
    public override List<Type> DefaultDetachEventTypes
    {
        get
        {
            List<Type> types = base.DefaultDetachEventTypes;
            types.Add(typeof(SimpleEventOnEquipmentCardUnequipped));
            types.Add(typeof(CardEventOnEquipmentCardUnequipped));
            return types;
        }
    }
}

public abstract class MetaModifier : MonoBehaviour, ITaskSystem, ITaskHolder, ISerializationCallbackReceiver, ICardTaskSystem
{
    [SerializeField]
    [HideInInspector]
    private List<EventListener.EventBinding> m_attachEventBindings = new List<EventListener.EventBinding>();
    [SerializeField]
    [HideInInspector]
    private List<EventListener.EventBinding> m_detachEventBindings = new List<EventListener.EventBinding>();
    [SerializeField]
    [HideInInspector]
    private List<EventListener.EventBinding> m_applyEventBindings = new List<EventListener.EventBinding>();
    [SerializeField]
    [HideInInspector]
    private List<EventListener.EventBinding> m_revertEventBindings = new List<EventListener.EventBinding>();
    /// <summary>
    /// Serialized task fields. Deserialize overwrites each one whose matching JSON string field
    /// below is non-empty.
    /// </summary>
    [SerializeField]
    private ConditionTask m_conditionTask;
    [SerializeField]
    private ActionTask m_applyAction;
    [SerializeField]
    private ActionTask m_revertAction;
    [SerializeField]
    [HideInInspector]
    private string m_conditionTaskString;
    [SerializeField]
    [HideInInspector]
    private string m_applyActionString;
    [SerializeField]
    [HideInInspector]
    private string m_revertActionString;
    /// <summary>
    /// Maximum number of outstanding applications. Zero or a negative value means no limit, because
    /// CanApply checks the limit only when it is positive.
    /// </summary>
    [SerializeField]
    private int m_applyLimit = 1;

    private Listener m_attachListener;
    private Listener m_detachListener;
    private Listener m_applyListener;
    private Listener m_revertListener;

    /// <summary>
    /// Applications not yet reverted. Apply adds one and Revert subtracts one; RevertAll and
    /// Unsubscribe reset it to zero.
    /// </summary>
    private int m_applyCounter;

    /// <summary>
    /// During RevertAll this holds one entry per outstanding application, and Update drains it one
    /// action at a time.
    /// </summary>
    private Queue<ActionTask> m_revertQueue = new Queue<ActionTask>();
    private ActionTask m_currentRevert;

    /// <summary>
    /// The callback from Detach, held until the last queued revert completes.
    /// </summary>
    private Action<bool> m_revertAllCallback;

    private bool m_init;

    public ConditionTask ConditionTask { get { return m_conditionTask;} set { m_conditionTask = value;}}
    public ActionTask ApplyAction { get { return m_applyAction; } set { m_applyAction = value; } }
    public ActionTask RevertAction { get { return m_revertAction; } set { m_revertAction = value; } }
    public List<EventListener.EventBinding> AttachEventBindings { get { return m_attachEventBindings; } }
    public List<EventListener.EventBinding> DetachEventBindings { get { return m_detachEventBindings; } }
    public List<EventListener.EventBinding> ApplyEventBindings { get { return m_applyEventBindings; } }
    public List<EventListener.EventBinding> RevertEventBindings { get { return m_revertEventBindings; } }

    /// <summary>
    /// Returns a new list on each read, so subclasses can append to it without changing what other
    /// readers get.
    /// </summary>
    public virtual List<Type> DefaultAttachEventTypes {  get { return new List<Type>(); } }
    public virtual List<Type> DefaultDetachEventTypes {  get { return new List<Type>(); } }

    protected abstract Agent GetAgent();

    /// <summary>
    /// Subscribes the attach and detach listeners of each modifier in the owner's list; the static
    /// Unsubscribe below mirrors it.
    /// </summary>
    public static void Subscribe(IMetaModifierOwner a_owner)
    {
        foreach (MetaModifier modifier in a_owner.MetaModifiers)
        {
            modifier.Subscribe();
        }
    }

    public static void Unsubscribe(IMetaModifierOwner a_owner)
    {
        foreach (MetaModifier modifier in a_owner.MetaModifiers)
        {
            modifier.Unsubscribe();
        }
    }

    /// <summary>
    /// Builds the four listeners over the serialized binding lists. The last argument controls
    /// visibility: the attach event is silent when the modifier could not apply, the detach event
    /// is silent when nothing is applied, and the apply and revert events are never silent.
    /// </summary>
    private void Awake()
    {
        m_attachListener = new Listener(
            m_attachEventBindings,
            gameObject,
            Attach,
            CanAttach,
            CanApply);

        m_detachListener = new Listener(
            m_detachEventBindings,
            gameObject,
            Detach,
            CanDetach,
            (Agent a) => { return m_applyCounter > 0;});

        m_applyListener = new Listener(
            m_applyEventBindings,
            gameObject,
            Apply,
            CanApply,
            null);

        m_revertListener = new Listener(
            m_revertEventBindings,
            gameObject,
            Revert,
            CanRevert,
            null);
    }

    /// <summary>
    /// Removes all four listeners from the event manager and resets the counter.
    /// </summary>
    private void OnDestroy()
    {
        EventManager.Unsubscribe(m_applyListener);
        EventManager.Unsubscribe(m_revertListener);
        Unsubscribe();
    }

    private void Update()
    {
        // The next queued revert starts only after OnCurrentRevertComplete clears m_currentRevert.
        // Queued reverts run with this modifier's agent.
        if (m_currentRevert == null && m_revertQueue.Count > 0)
        {
            m_currentRevert = m_revertQueue.Dequeue();
            m_currentRevert.ExecuteAction(agent, OnCurrentRevertComplete);
        }
    }

    /// <summary>
    /// Runs at most once per instance. It deserializes the tasks first, then hands them to
    /// SendTaskOwnerDefaults.
    /// </summary>
    public void Init()
    {
        if (m_init)
            return;

        m_init = true;
        Deserialize();
        SendTaskOwnerDefaults();
    }

    /// <summary>
    /// Only attach and detach listen at this point; Attach subscribes the apply and revert
    /// listeners later.
    /// </summary>
    public void Subscribe()
    {
        EventManager.Instance.Subscribe(m_attachListener);
        EventManager.Instance.Subscribe(m_detachListener);
    }

    public void Unsubscribe()
    {
        // With the counter reset here, a later Detach finds nothing to revert.
        m_applyCounter = 0;

        EventManager.Unsubscribe(m_attachListener);
        EventManager.Unsubscribe(m_detachListener);
    }

    private bool CanAttach(Agent a_agent)
    {
        return CheckAgent(a_agent);
    }

    private bool CanDetach(Agent a_agent)
    {
        return CheckAgent(a_agent);
    }

    /// <summary>
    /// Removing the attach listener first stops further attach events from re-running Attach until
    /// Detach subscribes it again. If the condition already holds, the first application happens at
    /// once and the caller's callback waits for the apply action. Otherwise the callback reports
    /// success immediately.
    /// </summary>
    private void Attach(Agent a_agent, Action<bool> a_callback)
    {
        EventManager.Unsubscribe(m_attachListener);

        Init();
        EventManager.Instance.Subscribe(m_applyListener);
        EventManager.Instance.Subscribe(m_revertListener);

        if (CanApply(a_agent))
        {
            Apply(a_agent, a_callback);
        }
        else if (a_callback != null)
        {
            a_callback(true);
        }
    }

    /// <summary>
    /// Returns to the unattached state. Apply and revert stop listening, and the attach listener is
    /// removed, in case it is still registered, and then added again. Outstanding applications are
    /// then reverted together.
    /// </summary>
    private void Detach(Agent a_agent, Action<bool> a_callback)
    {
        EventManager.Unsubscribe(m_applyListener);
        EventManager.Unsubscribe(m_revertListener);
        EventManager.Unsubscribe(m_attachListener);
        EventManager.Instance.Subscribe(m_attachListener);

        if (m_applyCounter > 0)
        {
            RevertAll(a_callback);
        }
        else if (a_callback != null)
        {
            a_callback(true);
        }
    }

    /// <summary>
    /// Example: with m_applyLimit 1 and m_applyCounter 1 this returns false before the condition is
    /// checked. With m_applyLimit 0, only the condition decides.
    /// </summary>
    private bool CanApply(Agent a_agent)
    {
        if (m_applyLimit > 0 && m_applyCounter >= m_applyLimit)
            return false;

        if (m_conditionTask != null && !m_conditionTask.CheckCondition(a_agent, blackboard, nestedBlackboards))
            return false;

        return true;
    }

    /// <summary>
    /// The condition check is the inverse of the one in CanApply: a revert is allowed while
    /// something is applied and the condition no longer holds. With no condition task, any
    /// outstanding application can be reverted.
    /// </summary>
    private bool CanRevert(Agent a_agent)
    {
        if(m_applyCounter <= 0)
            return false;

        if (m_conditionTask != null && m_conditionTask.CheckCondition(a_agent, blackboard, nestedBlackboards))
            return false;

        return true;
    }

    /// <summary>
    /// The counter rises before the action starts, so the limit check already counts this
    /// application even if the action finishes later.
    /// </summary>
    private void Apply(Agent a_agent, Action<bool> a_callback)
    {
        m_applyCounter++;

        if (m_applyAction != null)
        {
            m_applyAction.ExecuteAction(a_agent, a_callback);
        }
        else if (a_callback != null)
        {
            a_callback(true);
        }
    }

    /// <summary>
    /// Reverses one application; the counter drops before the revert action starts.
    /// </summary>
    private void Revert(Agent a_agent, Action<bool> a_callback)
    {
        m_applyCounter--;

        if (m_revertAction != null)
        {
            m_revertAction.ExecuteAction(a_agent, a_callback);
        }
        else if (a_callback != null)
        {
            a_callback(true);
        }
    }

    /// <summary>
    /// Zeroes the counter at once and queues the revert action once per outstanding application for
    /// Update to run. Example: a counter of 3 queues three runs of m_revertAction, and the callback
    /// fires after the third completes. With no revert action the counter still drops to zero and
    /// the callback reports success.
    /// </summary>
    private void RevertAll(Action<bool> a_callback)
    {
        int revertCount = m_applyCounter;
        m_applyCounter = 0;

        if (m_revertAction != null)
        {
            m_revertAllCallback = a_callback;

            for(int i=0;i< revertCount;i++)
            {
                m_revertQueue.Enqueue(m_revertAction);
            }
        }       
        else if (a_callback != null)
        {
            a_callback(true);
        }
    }

    /// <summary>
    /// Clearing m_currentRevert lets Update start the next queued revert. The stored callback
    /// receives only the status of the last revert.
    /// </summary>
    private void OnCurrentRevertComplete(bool a_status)
    {
        m_currentRevert = null;

        if (m_revertQueue.Count == 0 && m_revertAllCallback != null)
        {
            m_revertAllCallback(a_status);
            m_revertAllCallback = null;
        }
    }

    #region Implement ITaskSystem

    /// <summary>
    /// The subclass supplies the agent; MetaModifier&lt;T&gt; wraps its T component.
    /// </summary>
    public Agent agent { get { return GetAgent();}}

    /// <summary>
    /// Looked up on each access. No nested blackboards are offered, so conditions receive null for
    /// them.
    /// </summary>
    public IBlackboard blackboard { get { return GetComponent<Blackboard>();}}

    public List<IBlackboard> nestedBlackboards { get { return null;}}

    public float elapsedTime {get{ return 0.0f;}}

    #endregion

    #region IEventTaskContext

    public UnityEngine.Object baseObject {get { return this;}}

    #endregion

    /// <summary>
    /// Must run after deserialization, because Deserialize can replace the task objects and the new
    /// ones would otherwise have no owner system.
    /// </summary>
    public void SendTaskOwnerDefaults()
    {
        foreach (Task task in Tasks)
        {
            task.SetOwnerSystem(this);
        }
    }

    /// <summary>
    /// Delivers the event as an OnCustomEvent message to the agent's GameObject. Null data or a
    /// null agent sends nothing, and a missing receiver raises no error.
    /// </summary>
    public void SendEvent(EventData eventData)
    {
        if (eventData != null)
        {
            Agent agent = this.agent;
            if (agent.IsNull == false)
            {
                agent.gameObject.SendMessage("OnCustomEvent", eventData, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    protected abstract bool CheckAgent(Agent a_agent);

    #region implement ITaskHolder

    /// <summary>
    /// Yields the tasks in the order condition, apply, revert, skipping any that are null.
    /// </summary>
    public IEnumerable<Task> Tasks
    {
        get
        {
            if (m_conditionTask != null)
            {
                yield return m_conditionTask;
            }
            if (m_applyAction != null)
            {
                yield return m_applyAction;
            }
            if (m_revertAction != null)
            {
                yield return m_revertAction;
            }
        }
    }

    #endregion

     #region ISerializationCallbackReceiver

    public void OnBeforeSerialize()
    {
    }

    public void OnAfterDeserialize()
    {
        Deserialize();

    }

    /// <summary>
    /// Called from both OnAfterDeserialize and Init. A non-empty JSON string replaces the matching
    /// task field, and an empty one leaves the serialized field as it is. The early return skips
    /// all three when runtime optimisations are on and the instance ID is positive.
    /// </summary>
    private void Deserialize()
    {
        if (JSONSerializer.RuntimeOptimisations && GetInstanceID() > 0)
        {
            return;
        }
        if (!string.IsNullOrEmpty(m_conditionTaskString))
        {
            m_conditionTask = JSONSerializer.Deserialize<ConditionTask>(m_conditionTaskString);
        }
        if (!string.IsNullOrEmpty(m_applyActionString))
        {
            m_applyAction = JSONSerializer.Deserialize<ActionTask>(m_applyActionString);
        }
        if (!string.IsNullOrEmpty(m_revertActionString))
        {
            m_revertAction = JSONSerializer.Deserialize<ActionTask>(m_revertActionString);
        }           
    }
    #endregion

    #region ICardTaskSystem
    /// <summary>
    /// Looked up on this GameObject on each access.
    /// </summary>
    public Card Card
    {
        get
        {
            return GetComponent<Card>();
        }
    }
    #endregion

    /// <summary>
    /// Adapts the modifier's delegates to the event system: CanTrigger gates a trigger, IsSilent
    /// hides an event, and Trigger runs the work.
    /// </summary>
    public class Listener : IEventListener
    {
        public delegate bool ConditionDelegate(Agent a_agent);
        public delegate void TriggerDelegate(Agent a_agent, Action<bool> a_callback);

        private List<EventListener.EventBinding> m_eventBindings = new List<EventListener.EventBinding>();
        private GameObject m_gameObject;
        private TriggerDelegate m_onTrigger;
        private ConditionDelegate m_onCanTrigger;
        private ConditionDelegate m_showEvent;

        public Listener(
            List<EventListener.EventBinding> a_eventBindings,
            GameObject a_gameObject,
            TriggerDelegate a_onTrigger,
            ConditionDelegate a_onCanTrigger,
            ConditionDelegate a_showEvent)
        {
            // Keeps a reference to the caller's list rather than a copy, so bindings added to the
            // modifier's list later are seen here too.
            m_eventBindings = a_eventBindings;
            m_gameObject = a_gameObject;
            m_onTrigger = a_onTrigger;
            m_onCanTrigger = a_onCanTrigger;
            m_showEvent = a_showEvent;
        }

        public GameObject GameObject { get { return m_gameObject;}}

        public List<EventListener.EventBinding> EventBindings
        {
            get 
            {
                return m_eventBindings;
            }
        }

        /// <summary>
        /// With no visibility delegate the event is never silent; otherwise it is silent when the
        /// delegate returns false.
        /// </summary>
        public bool IsSilent(Agent a_agent)
        {
            if (m_showEvent == null)
                return false;
            else
                return !m_showEvent(a_agent);
        }

        /// <summary>
        /// A missing condition delegate allows every trigger.
        /// </summary>
        public bool CanTrigger(Agent a_agent)
        {
            if (m_onCanTrigger != null)
                return m_onCanTrigger(a_agent);
            else
                return true;
        }
       
        /// <summary>
        /// The trigger context is not passed on; only the agent and the callback reach the
        /// modifier.
        /// </summary>
        public void Trigger(Agent a_agent, IEventTriggerContext a_context, Action<bool> a_callback)
        {
            if( m_onTrigger != null )
            {
                m_onTrigger(a_agent, a_callback);
            }
        }
    }
}

public abstract class MetaModifier<T> : MetaModifier where T : Component
{
    /// <summary>
    /// The agent wraps the T component on this GameObject.
    /// </summary>
    protected override Agent GetAgent()
    {
        return Agent.Make(GetComponent<T>());
    }

    /// <summary>
    /// Accepts an event only when its agent wraps the same object as this modifier's own agent.
    /// </summary>
    protected override bool CheckAgent(Agent a_agent)
    {
        return Agent.Equals(agent.Object, a_agent.Object);
    }
}
