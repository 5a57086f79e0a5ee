using UnityEngine;

/// <summary>
/// The behaviour of an actor: the actions under this object, highest priority first. An actor
/// makes its own copy of its tree's prefab (see Actor).
/// </summary>
public class BehaviourTree : MonoBehaviour
{
	public Fentera.Action[] Actions { get { return GetComponentsInChildren<Fentera.Action>(true); } }
}
