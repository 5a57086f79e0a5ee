/*
 * Sequencable entry for a SimpleEvent type that returns the agent fixed at construction.
 */
using NodeCanvas.Framework;

namespace Fentera
{
  public class SimpleEventSequencable<T> : EventSequencable<T>
    where T : SimpleEvent
  {
    Agent m_agent;

    public SimpleEventSequencable(Agent a_agent)
    {
      m_agent = a_agent;
    }

    public override Agent GetAgent()
    {
      return m_agent;
    }
  }
}
