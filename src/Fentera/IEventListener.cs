using System;
using System.Collections.Generic;
using NodeCanvas.Framework;

namespace Fentera
{
	/// <summary>
	/// Something an Event runs when it is triggered: it names the event types it is bound to, says
	/// whether it can run for an agent, and reports through the callback when it is done.
	/// </summary>
	public interface IEventListener
	{
		List<EventListener.EventBinding> EventBindings { get; }

		bool CanTrigger(Agent a_agent);

		void Trigger(Agent a_agent, IEventTriggerContext a_context, Action<bool> a_callback);
	}
}
