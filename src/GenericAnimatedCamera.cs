/*
 * Wraps an Animation-driven camera so a camera manager can blend to and from it through
 * ICameraProperties. Play runs as a coroutine. It starts the object's Animation and uses the
 * supplied transition to wait out the clip length. It then polls the transition until it may
 * proceed and optionally waits longer, while IsAnimating and AnimationClipPlaying report each
 * phase. The other properties read straight from the serialized camera and the blend settings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fentera.Cameras;

public class GenericAnimatedCamera : MonoBehaviour, ICameraProperties
{
	public delegate void AnimationEventDelegate(AnimationEvent a_animationEvent);

	#region editor
	[Header("Camera")]
	[SerializeField]
	private Camera m_camera;

	[Header("Animation")]
	[SerializeField]
	private float m_waitAfterDuration = 0f;

	[SerializeField]
	private float m_listenerDistance = 4f;

	[Header("Blending")]
	[SerializeField]
	private GoEaseType m_positionEaseType = GoEaseType.SineInOut;
	[SerializeField]
	private GoEaseType m_rotationEaseType = GoEaseType.SineInOut;
	[SerializeField]
	private GoEaseType m_fovEaseType = GoEaseType.SineInOut;
	[SerializeField]
	private float m_easeDuration = 1f;
	#endregion

	#region events

	private AnimationEventDelegate m_onAnimationEvent;
	public AnimationEventDelegate OnAnimationEvent
	{
		get
		{
			return m_onAnimationEvent;
		}
		set
		{
			m_onAnimationEvent = value;
		}
	}
	#endregion

	#region non serialized fields
	private Animation m_animation;
	#endregion

	#region ICameraProperties
	public Camera Camera
	{
		get
		{
			return m_camera;
		}
	}

	public bool IsAnimating
	{
		get;
		set;
	}

	public bool AnimationClipPlaying
	{
		get;
		set;
	}
		
	[ContextMenu("TestAdd")]
	public void TestAdd()
	{
		CardCamera.Instance.Add(this);
	}

	[ContextMenu("TestRemove")]
	public void TestRemove()
	{
		CardCamera.Instance.Remove(this, 0f);
	}

	[ContextMenu("TestPlay")]
	public void TestPlay()
	{
		m_animation = GetComponent<Animation>();
		m_animation.Play();
	}

	/// <summary>
	/// IsAnimating stays true until every wait has finished, while AnimationClipPlaying drops as
	/// soon as the clip length has elapsed. The object needs an Animation component with a default
	/// clip, since clip.length is read directly.
	/// </summary>
	public IEnumerator Play(ITransition a_transition)
	{
		IsAnimating = true;

		AnimationClipPlaying = true;

		m_animation = GetComponent<Animation>();
		m_animation.Play();

		// wait for the animation clip to finish before moving on

		yield return StartCoroutine(a_transition.WaitForSeconds(m_animation.clip.length));

		AnimationClipPlaying = false;

		// Polled once per frame so the camera holds its final pose until the transition reports it
		// can proceed.
		while (a_transition.CanProceed == false)
		{
			yield return null;
		}

		if (m_waitAfterDuration > 0f)
		{
			yield return StartCoroutine(a_transition.WaitForSeconds(m_waitAfterDuration));
		}

		IsAnimating = false;
	}

	/// <summary>
	/// Forwards an animation event to the assigned handler and does nothing when none is set.
	/// </summary>
	private void TriggerAnimationEvent(AnimationEvent a_animationEvent)
	{
		if (m_onAnimationEvent != null)
		{
			m_onAnimationEvent(a_animationEvent);
		}
	}

	public float ListenerDistance
	{
		get
		{
			return m_listenerDistance;
		}
	}

	public float FOV
	{
		get
		{
			return m_camera.fieldOfView;
		}
	}

	public float EaseDuration
	{
		get
		{
			return m_easeDuration;
		}
	}

	public GoEaseType PositionEaseType
	{
		get
		{
			return m_positionEaseType;
		}
	}

	public GoEaseType RotationEaseType
	{
		get
		{
			return m_rotationEaseType;
		}
	}

	public GoEaseType FOVEaseType
	{
		get
		{
			return m_fovEaseType;
		}
	}

	public Vector2 Distance
	{
		get
		{
			// Projects the vector from the camera to the parent onto the camera's forward axis,
			// giving depth along the view. For example, a camera at the origin facing +Z with the
			// parent at (1, 0, 5) yields 5 for both components. This requires a parent transform.
			float distance = Vector3.Dot(m_camera.transform.forward, this.transform.parent.position - m_camera.transform.position);

			return new Vector2(distance, distance);
		}
	}

	public Vector3 Position
	{
		get
		{
			return m_camera.transform.position;
		}
	}

	public Quaternion Rotation
	{
		get
		{
			return m_camera.transform.rotation;
		}
	}

	public void Refresh()
	{
	}
	#endregion
}
