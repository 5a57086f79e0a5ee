/*
 * Empty listener subclass bound by its type argument to StatEvent.
 */
namespace Fentera
{
  public class PlayerStatEventListener : EventListener<StatEvent>
  {
  }
}
