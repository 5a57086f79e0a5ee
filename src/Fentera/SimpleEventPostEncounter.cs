/*
 * Empty SimpleEvent subclass; it adds no members, so only its type sets it apart.
 */
namespace Fentera
{
    public class SimpleEventPostEncounter : SimpleEvent
    {
        public SimpleEventPostEncounter() { }
    }
}
