/// <summary>
/// Empty subclass of Fentera.SimpleEvent, declared outside that namespace; it adds no members, so
/// only its type sets it apart.
/// </summary>
public class SimpleEventOnSpiceApplied : Fentera.SimpleEvent
{
    public SimpleEventOnSpiceApplied() { }
}
