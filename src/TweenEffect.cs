/*
 * Base contract for tweens a TweenController can start and poll.
 */
using UnityEngine;

public abstract class TweenEffect : MonoBehaviour
{
	public abstract bool IsActive { get; }

	public abstract void Play();
}
