/*
 * Empty SimpleEvent subclass that also carries the IMinigameEvent interface; it adds no members.
 */
namespace Fentera
{
    public class SimpleEventPendulumSetup : SimpleEvent, IMinigameEvent
    {
        public SimpleEventPendulumSetup() { }
    }
}
