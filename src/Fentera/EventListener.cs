/*
 * A listener component that binds to event types with an order. It decides whether it can trigger
 * from external conditions and a condition task. On Trigger it runs its action task, then reports
 * back through a callback. It is also the owner of its tasks: Init deserializes the task strings
 * once and sets itself as owner of each task, supplying blackboard, agent and elapsed time. The
 * component stays disabled except between Trigger and action completion, when its Update drives
 * the card processor.
 */
using System;
using System.Collections.Generic;
using NodeCanvas.Framework;
using NodeCanvas.Framework.Internal;
using ParadoxNotion;
using ParadoxNotion.Serialization;
using UnityEngine;

namespace Fentera
{
  public abstract class EventListener<T> : EventListener
    where T : Event
  {
  }

  public abstract class EventListener : MonoBehaviour, ITaskSystem, ISerializationCallbackReceiver, IConditionOwner, IStringLibraryOwner, ITaskHolder, IEventListener, ICardProcessorOwner, IKeywordOwner, ICardTaskSystem
  {
    public delegate bool ConditionDelegate(EventListener a_listener);
		public delegate void HandleTriggerDelegate(EventListener a_listener, Agent a_agent, Action<bool> a_callback);
		public delegate void EventListenerDelegate(EventListener a_listener);

	  [Serializable]
		public class EventBinding
		{
			[SerializeField]
			SerializableSystemType m_serializableType;
			public int Order;

			public EventBinding(Type a_eventType, int a_order)
			{
				EventType = a_eventType;
				Order = a_order;
			}

			public Type EventType
			{
				get { return m_serializableType.SystemType; }
				set { m_serializableType = new SerializableSystemType(value); }
			}
		}
    [SerializeField] string m_id;
    [SerializeField] ActionTask m_actionTask;
    [SerializeField] ConditionTask m_conditionTask;
    [SerializeField][HideInInspector] string m_actionTaskString;
    [SerializeField][HideInInspector] string m_conditionTaskString;
		[SerializeField][HideInInspector] List<EventBinding> m_eventBindings = new List<EventBinding>();
		[SerializeField] List<ConditionDelegate> m_externalConditions = new List<ConditionDelegate>();

    /// <summary>
    /// Set by Trigger and read by elapsedTime, so elapsed time counts from the latest trigger.
    /// </summary>
    float m_timeStarted;
    /// <summary>
    /// Held from Trigger until OnActionTaskComplete, which hands it on and then clears it.
    /// </summary>
    Action<bool> m_callback;
    bool m_init;

    //Properties
    public string Id { get { return m_id; } set { m_id = value; } }
    public ConditionTask ConditionTask { get { return m_conditionTask; } set { m_conditionTask = value; } }
    public ActionTask ActionTask { get { return m_actionTask; } set { m_actionTask = value; } }
    public HandleTriggerDelegate OnHandleTrigger { get; set; }
		public List<ConditionDelegate> ExternalConditions { get { return m_externalConditions; } }

    void Awake()
    {
      enabled = false;
    }

    void Update()
    {
			m_cardProcessor.Update();
    }

    /// <summary>
    /// When OnHandleTrigger is set it takes over completion: it receives the stored callback, and
    /// this method does not pass the success flag on.
    /// </summary>
    void OnActionTaskComplete(Agent a_agent, bool a_success)
		{
			enabled = false;

			if (OnHandleTrigger != null)
			{
				OnHandleTrigger(this, a_agent, m_callback);
			}
			else if(m_callback != null)
			{
				m_callback(a_success);
			}
			// Clearing the callback stops a second completion from invoking it again.
			m_callback = null;
		}

		public void Init()
		{
			// Runs only on the first call; later calls neither deserialize again nor reassign task
			// owners.
			if (!m_init)
			{
				m_init = true;
				Deserialize();
				SendTaskOwnerDefaults();
			}
		}

	  public void AddBinding<T>(int a_order = 0) where T : Event
	  {
			EventBinding eventBinding = new EventBinding(typeof(T), a_order);
			m_eventBindings.Add(eventBinding);
	  }

    public GameObject GameObject { get { return gameObject; } }
    public List<EventBinding> EventBindings { get { return m_eventBindings; } }

		public bool IsSilent(Agent a_agent)
		{
			return false;
		}

	  /// <summary>
	  /// External conditions are checked first, in list order, and the first false result ends the
	  /// check. The condition task is then checked against this component's blackboard. With no
	  /// conditions and no task, the listener can trigger.
	  /// </summary>
	  public bool CanTrigger(Agent a_agent)
	  {
			foreach (ConditionDelegate condition in ExternalConditions)
			{
				if (!condition(this))
				{
					return false;
				}
			}

			if (ConditionTask != null && !ConditionTask.CheckCondition(a_agent, blackboard, nestedBlackboards))
			{
				return false;
			}
			return true;
	  }

    public void Trigger(Agent a_agent, IEventTriggerContext a_context, Action<bool> a_callback)
    {
      // Enabled until OnActionTaskComplete, so Update drives the card processor while the action
      // runs.
      enabled = true;

      m_timeStarted = Time.time;
      m_callback = a_callback;

			Debug.Log(string.Format("{0} : Triggering {1} on {2} using {3}", a_context.Object, GetType(), gameObject.name, a_agent.IsNull?"no agent":a_agent.ToString()));
			if (m_actionTask != null)
      {
        // A missing action is logged and completed at once as a failure.
        if(m_actionTask is MissingAction)
        {
          Debug.LogError("Card->ExecuteAction() - card (" + gameObject.GetGameObjectPathAndName() + ") is trying to execute missing ActionTask (" + m_actionTask.name + ")");
          OnActionTaskComplete(a_agent, false);
        }
        else
        {
					// The lambda captures a_agent, so completion reports the same agent the
					// trigger used.
					m_actionTask.ExecuteAction(a_agent, s => OnActionTaskComplete(a_agent, s));
				}
      }
      else
      {
        // With no action task the listener completes at once as a success.
        OnActionTaskComplete(a_agent, true);
      }
    }

    #region Serialization And Initialization

    public void OnBeforeSerialize()
    {

    }

    public void OnAfterDeserialize()
    {
      Deserialize();
    }

    void Deserialize()
    {
      // With runtime optimisations on, deserialization is skipped for instances whose ID is
      // positive.
      if (JSONSerializer.RuntimeOptimisations && GetInstanceID() > 0)
      {
        return;
      }

      // Empty strings leave the serialized task fields as they are.
      if (!string.IsNullOrEmpty(m_actionTaskString))
      {
        m_actionTask = JSONSerializer.Deserialize<ActionTask>(m_actionTaskString);
      }

      if (!string.IsNullOrEmpty(m_conditionTaskString))
      {
        m_conditionTask = JSONSerializer.Deserialize<ConditionTask>(m_conditionTaskString);
      }
    }

    #endregion

    #region Nodecanvas Interface

    public Agent agent { get { return Agent.Make(this); } }

    public IBlackboard blackboard { get { return GetComponent<IBlackboard>(); } }

    /// <summary>
    /// No nested blackboards, so CheckCondition receives null for them.
    /// </summary>
    public List<IBlackboard> nestedBlackboards { get { return null; } }

    public float elapsedTime { get { return Time.time - m_timeStarted; } }

    public UnityEngine.Object baseObject { get { return this; } }

    public void SendTaskOwnerDefaults()
    {
      foreach (Task task in Tasks)
      {
        task.SetOwnerSystem(this);
      }
    }

    public void SendEvent(EventData eventData)
    {
      if (eventData != null && !agent.IsNull)
      {
        // DontRequireReceiver makes the message a no-op when nothing on the agent handles
        // OnCustomEvent.
        agent.gameObject.SendMessage("OnCustomEvent", eventData, SendMessageOptions.DontRequireReceiver);
      }
    }

    public StringLibrary StringLibrary { get { return GetComponent<LocalStringLibrary>(); } }

    #endregion

    #region ICardProcessorOwner 

    private CardProcessor m_cardProcessor = new CardProcessor();
    public CardProcessor CardProcessor { get { return m_cardProcessor; } }
    /// <summary>
    /// Enumeration yields nothing when m_actionTask is not set. SendTaskOwnerDefaults, and so Init, walk this list.
    /// </summary>
    public IEnumerable<Task> Tasks { get { if (m_actionTask != null) { foreach (Task task in m_actionTask.GetTasks()) { yield return task; } } } }
    public IEnumerable<Keyword> Keywords { get { foreach (Keyword k in ((IKeywordOwner)m_actionTask).Keywords) { yield return k; } } }
    public Card Card { get { return GetComponent<Card>(); } }

    #endregion
  }
}
