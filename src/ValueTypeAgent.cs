using UnityEngine;

/// <summary>
/// Base of the components that carry one value through an event as its agent; the event manager
/// holds one of each kind (EventManager.GetAgent).
/// </summary>
public abstract class ValueTypeAgent : MonoBehaviour
{
}
