/*
 * Per-listener process that adds nothing beyond the EventProcess base constructor.
 */
namespace Fentera
{
  public class SimpleEventEventProcess : EventProcess
  {
    public SimpleEventEventProcess(Event a_event, IEventListener a_listener)
      : base(a_event, a_listener)
    {
    }
  }
}
