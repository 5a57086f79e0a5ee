using UnityEngine;

/// <summary>
/// Something in a level that the level's triggers (LevelTrigger) notify, by the trigger's id.
/// </summary>
public class LevelTriggerable : MonoBehaviour
{
	/// <summary>
	/// Called when a level trigger with this id fires. Ids this object does not know are ignored.
	/// </summary>
	public virtual void OnTrigger(string a_id)
	{
	}
}
