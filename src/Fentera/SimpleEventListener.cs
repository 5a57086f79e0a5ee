/*
 * Empty listener subclass bound by its type argument to SimpleEvent.
 */
namespace Fentera
{
  public class SimpleEventListener : EventListener<SimpleEvent>
  {
  }
}
