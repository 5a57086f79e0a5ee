/*
 * Defines event kinds. Listeners subscribe to an event, and each Trigger filters them, orders them
 * by binding order and hands them to a new process queue. Update then advances that queue while
 * the component is enabled, and ends it once it is no longer alive. If a trigger arrives while a
 * queue is alive, or finds no listener able to trigger, the callback runs at once with the agent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fentera
{
  /// <summary>
  /// An event kind, a child of the EventManager. Listeners subscribe to it, and Trigger hands them
  /// to the kind's process queue (Event&lt;T1&gt;).
  /// </summary>
  public abstract class Event : MonoBehaviour
  {
	  [SerializeField] bool m_showFailedTriggers = false;

	  List<IEventListener> m_listeners = new List<IEventListener>();
	  Type m_cachedType;

	  public List<IEventListener> Listeners { get { return m_listeners; } }

	  /// <summary>Lists the listeners that can't trigger too, to show them.</summary>
	  public bool ShowFailedTriggers { get { return m_showFailedTriggers; } }

	  /// <summary>The concrete event type, which the listeners' bindings name.</summary>
	  public Type CachedType
	  {
		  get
		  {
			  if (m_cachedType == null)
			  {
				  m_cachedType = GetType();
			  }
			  return m_cachedType;
		  }
	  }

	  public abstract EventProcessQueue ProcessQueue { get; }

	  public void Subscribe(IEventListener a_listener)
	  {
		  m_listeners.Add(a_listener);
	  }

	  public void Unsubscribe(IEventListener a_listener)
	  {
		  m_listeners.Remove(a_listener);
	  }

	  public void Trigger(NodeCanvas.Framework.Agent a_agent, Action<NodeCanvas.Framework.Agent> a_callback)
	  {
		  OnTrigger(a_agent, a_callback);
	  }

	  protected abstract void OnTrigger(NodeCanvas.Framework.Agent a_agent, Action<NodeCanvas.Framework.Agent> a_callback);

	  public virtual string GetDebugInfo()
	  {
		  return string.Empty;
	  }
  }

  public abstract class Event<T1> : Event
	  where T1 : EventProcessQueue
  {
	  T1 m_processQueue;

		//Abstract functions
		protected abstract T1 CreateProcessQueue(NodeCanvas.Framework.Agent a_agent, List<IEventListener> a_listeners, Action<NodeCanvas.Framework.Agent> a_callback);

		//Properties
		public override EventProcessQueue ProcessQueue { get { return m_processQueue; } }

		//Functions
		protected override void OnTrigger(NodeCanvas.Framework.Agent a_agent, Action<NodeCanvas.Framework.Agent> a_callback)
	  {
		  // A queue that is still set but no longer alive has not yet been ended by Update, for
		  // example while timeScale is 0. It is ended here before a new one is built.
		  if (m_processQueue != null)
		  {
				if (m_processQueue.Alive)
				{
					if (a_callback != null)
					{
						a_callback(a_agent);
					}
					return;
				}
				else
				{
					EndProcessQueue();
				}
		  }

		  List<IEventListener> listenerList = new List<IEventListener>();

		  int enabledCount = 0;
		  foreach (IEventListener listener in Listeners)
		  {
				// While AllButMeta suppression is counted, every listener other than a
				// MetaModifier.Listener is skipped.
				if (EventManager.IsSuppressed(EventManager.EventSuppressionMode.AllButMeta) && !(listener is MetaModifier.Listener))
					continue;

			  // Listeners that fail CanTrigger never add to enabledCount. With ShowFailedTriggers
			  // on they still join the list so they can be shown, except those on a CompanionCard
			  // marked Disabled.
			  if (listener.CanTrigger(a_agent))
			  {
			    listenerList.Add(listener);
			    enabledCount++;
			  }
			  else if (ShowFailedTriggers)
			  {
				  bool hide = false;
				  CardEventListener cardListener = listener as CardEventListener;
				  if (cardListener != null)
				  {
					  CompanionCard card = cardListener.GetComponent<CompanionCard>();
					  if (card != null && card.Disabled)
					  {
						  hide = true;
					  }
				  }

					if (hide == false)
					{
					  listenerList.Add(listener);
					}
			  }
		  }

		  // Example: two listeners both fail with ShowFailedTriggers on. The list holds two but
		  // enabledCount is 0, so no queue starts and the callback runs at once.
		  if (enabledCount == 0)
		  {
				if (a_callback != null)
				{
					a_callback(a_agent);
				}
				return;
		  }

		  // Enabling the component lets Unity call Update each frame to advance the queue; Awake
		  // and EndProcessQueue disable it.
		  enabled = true;

		  //Order the listeners by the event binding order
		  listenerList = listenerList.OrderBy(l => {
			  // OrderBy is a stable sort, so listeners with equal Order keep their subscription
			  // order.
			  return l.EventBindings.FirstOrDefault(b => b.EventType == CachedType).Order;
		  }).ToList();


		  m_processQueue = CreateProcessQueue(a_agent, listenerList, a_callback);
		  Debug.Log("Begin Event: " + GetType() + " " + a_agent);
		  // Steps the new queue once right away instead of waiting for the next frame.
		  Update();
	  }

    void Awake()
    {
      enabled = false;
    }

    void Update()
    {
	    // With timeScale 0 the queue is not advanced, so a running event pauses.
	    if (Time.timeScale == 0) return;

	    T1 previousQueue = m_processQueue;

		  if (m_processQueue != null)
			{
				m_processQueue.Update();

			  // Ends only the queue that was just updated, so a queue swapped in during that
			  // Update is left running.
			  if (!m_processQueue.Alive && (previousQueue == m_processQueue))
			  {
				  EndProcessQueue();
			  }
		  }
    }

    void EndProcessQueue()
    {
      enabled = false;

			Debug.Log("End Event: " + GetType());
			T1 a = m_processQueue;
			// The field is cleared before OnEndProcessQueue and EndQueue run, so a trigger from
			// inside them finds no queue and can start a new one.
			m_processQueue = null;
			OnEndProcessQueue();
			a.EndQueue();
    }

    protected virtual void OnEndProcessQueue()
    {

    }

    public override string GetDebugInfo()
    {
      if (m_processQueue != null)
      {
        return m_processQueue.GetDebugInfo();
      }

      return string.Empty;
    }
  }
}
