/*
 * Empty CardEvent subclass; it adds no members, so only its type sets it apart.
 */
namespace Fentera
{
    public class StatEvent : CardEvent
    {
        public StatEvent() { }
    }
}
