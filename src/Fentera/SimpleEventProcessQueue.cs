/*
 * Queue that SimpleEvent creates. The constructor hands the event, agent, ordered listeners and
 * callback to the base Init. Each listener gets a plain SimpleEventEventProcess.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;

namespace Fentera
{
  public class SimpleEventProcessQueue : EventProcessQueue<SimpleEventEventProcess>
  {
    public SimpleEventProcessQueue(Event a_event, Agent a_agent, List<IEventListener> a_listeners, System.Action<Agent> a_callback)
    {
      Init(a_event, a_agent, a_listeners, a_callback);
    }

    protected override SimpleEventEventProcess CreateProcess(Event a_event, IEventListener a_listener, List<IEventListener> a_sourceList)
    {
      return new SimpleEventEventProcess(a_event, a_listener);
    }
  }
}
