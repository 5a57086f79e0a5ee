using UnityEngine;

/// <summary>
/// A check placed on a GameObject under the one that owns it (an action, a voice group, ...).
/// </summary>
public abstract class Condition : MonoBehaviour
{
	/// <summary>
	/// The nearest owner of conditions among this object and its parents.
	/// </summary>
	public IConditionOwner Owner { get { return GetComponentInParent<IConditionOwner>(); } }

	public abstract bool Check();
}
