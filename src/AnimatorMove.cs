using System;
using UnityEngine;

/// <summary>
/// Sits on an animator's object and hands its root motion to a listener each frame instead of
/// letting the animator move the object.
/// </summary>
public class AnimatorMove : MonoBehaviour
{
	private Animator m_animator;

	public event Action<Vector3, Quaternion> OnMove;

	private void Awake()
	{
		m_animator = GetComponent<Animator>();
	}

	private void OnAnimatorMove()
	{
		Action<Vector3, Quaternion> handler = OnMove;
		if (handler != null)
		{
			handler(m_animator.deltaPosition, m_animator.deltaRotation);
		}
	}
}
