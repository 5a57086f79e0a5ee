/// <summary>
/// What triggered a listener; its object is named in the trigger's log line.
/// </summary>
public interface IEventTriggerContext
{
	UnityEngine.Object Object { get; }
}
