using System;
using System.Collections.Generic;
using System.Text;
using NodeCanvas.Framework;

namespace Fentera
{
	/// <summary>
	/// Runs one process per listener, in the listeners' order, one at a time: a process begins
	/// when the one before it has finished. Processes that finish at once are passed in the same
	/// update. Ending the queue hands the agent to the trigger's callback.
	/// </summary>
	public abstract class EventProcessQueue<T> : EventProcessQueue
		where T : EventProcess
	{
		Event m_event;
		Agent m_agent;
		Action<Agent> m_callback;
		List<T> m_processes = new List<T>();
		int m_index;

		protected abstract T CreateProcess(Event a_event, IEventListener a_listener, List<IEventListener> a_sourceList);

		protected void Init(Event a_event, Agent a_agent, List<IEventListener> a_listeners, Action<Agent> a_callback)
		{
			m_event = a_event;
			m_agent = a_agent;
			m_callback = a_callback;

			foreach (IEventListener listener in a_listeners)
			{
				m_processes.Add(CreateProcess(a_event, listener, a_listeners));
			}
		}

		public override bool Alive { get { return m_index < m_processes.Count; } }

		public override void Update()
		{
			while (m_index < m_processes.Count)
			{
				T process = m_processes[m_index];
				if (!process.Started)
				{
					process.Begin(m_agent);
				}

				if (!process.Finished)
				{
					return;
				}

				m_index++;
			}
		}

		public override void EndQueue()
		{
			if (m_callback != null)
			{
				m_callback(m_agent);
			}
		}

		public override string GetDebugInfo()
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendLine(string.Format("{0} agent {1}: process {2} of {3}", m_event.GetType().Name, m_agent, m_index + 1, m_processes.Count));
			foreach (T process in m_processes)
			{
				builder.AppendLine(process.GetDebugInfo());
			}
			return builder.ToString();
		}
	}
}
