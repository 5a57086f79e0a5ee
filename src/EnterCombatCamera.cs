using UnityEngine;

/// <summary>
/// The card camera's view while entering a fight: it starts at this object's pose and, once its
/// interpolator is played towards a target, flies over to the target's pose.
/// </summary>
public class EnterCombatCamera : MonoBehaviour, ICameraProperties
{
	/// <summary>
	/// The flight of the view to its target, eased along the curve over the duration.
	/// </summary>
	[System.Serializable]
	public class PoseInterpolator
	{
		[SerializeField] private float m_duration = 1.5f;
		[SerializeField] private AnimationCurve m_curve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);

		private Transform m_target;
		private float m_startTime;

		public Transform Target { get { return m_target; } }

		/// <summary>
		/// 0 at the start pose, 1 at the target's.
		/// </summary>
		public float Progress
		{
			get
			{
				if (m_target == null)
				{
					return 0.0f;
				}
				float time = m_duration > 0.0f ? Mathf.Clamp01((Time.time - m_startTime) / m_duration) : 1.0f;
				return m_curve.Evaluate(time);
			}
		}

		/// <summary>
		/// Starts the flight to the target from now.
		/// </summary>
		public void Play(Transform a_target)
		{
			m_target = a_target;
			m_startTime = Time.time;
		}
	}

	[SerializeField] private PoseInterpolator m_interpolator = new PoseInterpolator();
	[SerializeField] private float m_fov = 60f;
	[SerializeField] private Vector2 m_distance = new Vector2(4f, 10f);
	[SerializeField] private float m_listenerDistance = 0.5f;
	[SerializeField] private GoEaseType m_positionEaseType = GoEaseType.SineInOut;
	[SerializeField] private GoEaseType m_rotationEaseType = GoEaseType.SineInOut;
	[SerializeField] private GoEaseType m_fovEaseType = GoEaseType.SineInOut;
	[SerializeField] private float m_easeDuration = 1f;

	public PoseInterpolator Interpolator { get { return m_interpolator; } }

	#region CameraProperties
	public Vector3 Position
	{
		get
		{
			Transform target = m_interpolator.Target;
			return target != null ? Vector3.Lerp(transform.position, target.position, m_interpolator.Progress) : transform.position;
		}
	}

	public Quaternion Rotation
	{
		get
		{
			Transform target = m_interpolator.Target;
			return target != null ? Quaternion.Slerp(transform.rotation, target.rotation, m_interpolator.Progress) : transform.rotation;
		}
	}

	public Vector2 Distance { get { return m_distance; } }
	public float ListenerDistance { get { return m_listenerDistance; } }
	public float FOV { get { return m_fov; } }
	public GoEaseType PositionEaseType { get { return m_positionEaseType; } }
	public GoEaseType RotationEaseType { get { return m_rotationEaseType; } }
	public GoEaseType FOVEaseType { get { return m_fovEaseType; } }
	public float EaseDuration { get { return m_easeDuration; } }

	/// <summary>
	/// The pose is worked out whenever it is read, so there is nothing to bring up to date.
	/// </summary>
	public void Refresh()
	{
	}
	#endregion
}
