/*
 * Destroys its GameObject after a delay. Calling TriggerRemoval again restarts the timer, and
 * Reset cancels it.
 */
using UnityEngine;

public class TemporaryCameraTarget : MonoBehaviour
{
	public void Reset()
	{
		CancelInvoke();
	}

	public void TriggerRemoval( float a_timeTilDestruction )
	{
		CancelInvoke();
		Invoke( "DestroySelf", a_timeTilDestruction );
	}

	private void DestroySelf()
	{
		ObjectUtils.Destroy( gameObject );
	}
}
