using NodeCanvas.Framework;

namespace Fentera
{
	/// <summary>
	/// Runs one listener of a triggered event. Begin triggers the listener if it can still trigger
	/// for the agent (a listener listed only to be shown is passed over); the process is finished
	/// once the listener reports back.
	/// </summary>
	public class EventProcess
	{
		Event m_event;
		IEventListener m_listener;
		bool m_started;
		bool m_finished;

		public EventProcess(Event a_event, IEventListener a_listener)
		{
			m_event = a_event;
			m_listener = a_listener;
		}

		public bool Started { get { return m_started; } }
		public bool Finished { get { return m_finished; } }

		public void Begin(Agent a_agent)
		{
			m_started = true;

			if (!m_listener.CanTrigger(a_agent))
			{
				m_finished = true;
				return;
			}

			m_listener.Trigger(a_agent, EventManager.Instance, OnTriggerComplete);
		}

		void OnTriggerComplete(bool a_success)
		{
			m_finished = true;
		}

		public string GetDebugInfo()
		{
			string state = m_finished ? "finished" : (m_started ? "running" : "waiting");
			return string.Format("{0} -> {1} ({2})", m_event.GetType().Name, m_listener, state);
		}
	}
}
