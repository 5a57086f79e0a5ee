/*
 * Event kind whose triggers run through a SimpleEventProcessQueue, built from the agent, ordered
 * listeners and callback that Event<T1> supplies.
 */
using System;
using System.Collections.Generic;
using NodeCanvas.Framework;

namespace Fentera
{
  public class SimpleEvent : Event<SimpleEventProcessQueue>
  {
    protected override SimpleEventProcessQueue CreateProcessQueue(NodeCanvas.Framework.Agent a_agent, List<IEventListener> a_listeners, Action<NodeCanvas.Framework.Agent> a_callback)
    {
      return new SimpleEventProcessQueue(this, a_agent, a_listeners, a_callback);
    }
  }
}
