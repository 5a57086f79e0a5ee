/*
 * Central registry and dispatcher for events. On Awake it indexes each child Event by its concrete
 * type and becomes the static instance. Static Trigger looks up the event for a type and runs it,
 * or runs the callback at once when there is no instance or Suppressed mode is active. Subscribe
 * routes each binding of a listener to its event, but bindings to the on-subscribe and
 * on-unsubscribe types instead fire the listener at that moment. Suppression is counted per mode,
 * so suppress and unsuppress calls must be paired.
 */
using Fentera.BugReporter;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fentera
{
	public class EventManager : MonoBehaviour, IEventTriggerContext
	{
		public enum EventSuppressionMode
		{
			Silent = 0,
			Suppressed = 1,
			AllButMeta = 2
		}

		/// <summary>
		/// Static, so counts are shared across manager instances; a mode is active while its count
		/// is above zero.
		/// </summary>
		static Dictionary<EventSuppressionMode, int> m_suppresionCounts = new Dictionary<EventSuppressionMode, int>();

		public static bool Silent => IsSuppressed(EventSuppressionMode.Silent);

		static EventManager m_instance;
		public static EventManager Instance => m_instance;

		Dictionary<Type, Event> m_eventsByType = new Dictionary<Type, Event>();
		public Dictionary<Type, Event> EventsByType => m_eventsByType;

		public static T GetAgent<T>() where T : ValueTypeAgent
		{
			return m_instance ? m_instance.GetComponent<T>() : default(T);
		}

		public static void SuppressEvents(EventSuppressionMode a_mode)
		{
			if (!m_suppresionCounts.TryGetValue(a_mode, out var count))
				count = 0;
			// Example: two SuppressEvents(Suppressed) calls and one UnsuppressEvents() leave the
			// count at 1, so events are still suppressed.
			m_suppresionCounts[a_mode] = ++count;
		}
		public static void UnsuppressEvents(EventSuppressionMode a_mode)
		{
			// Unsuppressing a mode with no entry does nothing. Once an entry exists, each call
			// lowers it by one, even below zero.
			if (m_suppresionCounts.TryGetValue(a_mode, out var count))
				m_suppresionCounts[a_mode] = --count;
		}
		public static bool IsSuppressed(EventSuppressionMode a_mode)
		{
			return m_suppresionCounts.TryGetValue(a_mode, out var count) && count > 0;
		}

		public static void SilenceEvents() { SuppressEvents(EventSuppressionMode.Silent); }
		public static void UnsilenceEvents() { UnsuppressEvents(EventSuppressionMode.Silent); }

		public static void SuppressEvents() { SuppressEvents(EventSuppressionMode.Suppressed); }
		public static void UnsuppressEvents() { UnsuppressEvents(EventSuppressionMode.Suppressed); }

		void Awake()
		{
			m_instance = this;

			IEnumerable<Event> events = transform.GetChildren<Event>();
			foreach (Event e in events)
			{
				Type type = e.GetType();
				// Dictionary.Add throws on a duplicate key, so each concrete event type can appear
				// on only one child.
				m_eventsByType.Add(type, e);
			}
			// Adds running-event debug info to bug reports; removed again in OnDestroy.
			BugReporterUtils.OnAdditionalDataCollectionEvent += OnBugReportDataCollectionEvent;
		}

		void OnDestroy()
		{
			// Clears the static reference only if it still points at this manager.
			if (m_instance == this)
			{
				m_instance = null;
			}
			BugReporterUtils.OnAdditionalDataCollectionEvent -= OnBugReportDataCollectionEvent;
		}

		public void Subscribe(IEventListener a_listener)
		{
			foreach (EventListener.EventBinding binding in a_listener.EventBindings)
			{
				if (binding.EventType == typeof(SimpleEventOnSubscribe))
				{
					// The listener is run directly with Agent.Null, the manager as context and no
					// callback; it is not added to any event.
					if (a_listener.CanTrigger(NodeCanvas.Framework.Agent.Null))
					{
						a_listener.Trigger(NodeCanvas.Framework.Agent.Null, (IEventTriggerContext)this, null);
					}
				}
				else if ((binding.EventType == typeof(SimpleEventOnUnsubscribe)))
				{
					//If we are unsubscibing it isn't going to be subscribing again this instance so don't create it
				}
				else
				{
					// The indexer throws KeyNotFoundException if no child event exists for the
					// binding type.
					Event e = m_eventsByType[binding.EventType];
					e.Subscribe(a_listener);
				}
			}
		}

		public static void Unsubscribe(IEventListener a_listener)
		{
			EventManager instance = Instance;
			// With no instance nothing is unsubscribed and on-unsubscribe bindings do not fire.
			if (instance != null)
			{
				foreach (EventListener.EventBinding binding in a_listener.EventBindings)
				{
					if (binding.EventType == typeof(SimpleEventOnSubscribe))
					{	
					}
					else if ((binding.EventType == typeof(SimpleEventOnUnsubscribe)))
					{
						if (a_listener.CanTrigger(NodeCanvas.Framework.Agent.Null))
						{
							a_listener.Trigger(NodeCanvas.Framework.Agent.Null, (IEventTriggerContext)instance, null);
						}
					}
					else
					{
						Event e = instance.EventsByType[binding.EventType];
						e.Unsubscribe(a_listener);
					}
				}
			}
		}

		public static void Trigger<T>(Action<NodeCanvas.Framework.Agent> a_callback) where T : Event
		{
			Trigger<T>(NodeCanvas.Framework.Agent.Null, a_callback);
		}

		public static void Trigger<T>(NodeCanvas.Framework.Agent a_agent, Action<NodeCanvas.Framework.Agent> a_callback) where T : Event
		{
			Trigger(typeof(T), a_agent, a_callback);
		}

		public static void Trigger(Type a_type, NodeCanvas.Framework.Agent a_agent, Action<NodeCanvas.Framework.Agent> a_callback)
		{
			// Only Suppressed mode blocks here; AllButMeta is applied per listener in
			// Event<T1>.OnTrigger.
			if (Instance == null || IsSuppressed(EventSuppressionMode.Suppressed))
			{
				if (a_callback != null)
				{
					a_callback(a_agent);
				}
				return;
			}

			Event runner = Instance.m_eventsByType[a_type];
			runner.Trigger(a_agent, a_callback);
		}

		public static List<IEventListener> GetListeners(Type a_type)
		{
			if (Instance == null)
			{
				// A new empty list each call when there is no manager.
				return new List<IEventListener>();
			}

			Event runner = Instance.m_eventsByType[a_type];
			// Returns the event's own list, so changes to it change the event's listeners.
			return runner.Listeners;
		}

		Dictionary<string, string> OnBugReportDataCollectionEvent()
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();

			foreach (KeyValuePair<Type, Event> kp in EventsByType)
			{
				string debugInfo = kp.Value.GetDebugInfo();
				if (!string.IsNullOrEmpty(debugInfo))
				{
					// Keys use the event GameObject's name, so each running event gets its own
					// entry.
					dictionary.Add("Running Event : (" + kp.Value.name + "):", debugInfo);
				}
			}
			return dictionary;
		}

    public UnityEngine.Object Object { get { return this; } }
  }
}
