using UnityEngine;

/// <summary>
/// Moves a transform (a card, a token, a shard) to the pose of its motion target: after the delay
/// the position, rotation and scale ease from where they were to the target's over the duration.
/// A new target replaces the current one; Cancel stops the move where it is.
/// </summary>
public class MotionController : MonoBehaviour
{
	private MotionTarget m_target;
	private Vector3 m_fromPosition;
	private Quaternion m_fromRotation;
	private Vector3 m_fromScale;
	private float m_startTime;
	private bool m_started;

	/// <summary>
	/// True from SetTarget until the target is reached or the move is cancelled, the delay
	/// included.
	/// </summary>
	public bool HasTarget { get { return m_target != null; } }

	/// <summary>
	/// True while the transform is on its way, after the delay.
	/// </summary>
	public bool IsMoving()
	{
		return m_target != null && m_started;
	}

	public void SetTarget(MotionTarget a_target)
	{
		m_target = a_target;
		m_started = false;
		m_startTime = Time.time + Mathf.Max(0.0f, a_target.Delay);
		Step();
	}

	public void Cancel()
	{
		m_target = null;
		m_started = false;
	}

	private void Update()
	{
		Step();
	}

	private void Step()
	{
		if (m_target == null || Time.time < m_startTime)
		{
			return;
		}

		Transform moved = m_target.Transform != null ? m_target.Transform : transform;
		if (!m_started)
		{
			// The move starts from wherever the transform is once the delay is over.
			m_started = true;
			m_fromPosition = moved.position;
			m_fromRotation = moved.rotation;
			m_fromScale = moved.localScale;
		}

		float progress = m_target.Duration > 0.0f ? Mathf.Clamp01((Time.time - m_startTime) / m_target.Duration) : 1.0f;
		float eased = Mathf.SmoothStep(0.0f, 1.0f, progress);

		// A target with a flight path flies along it (its own easing); otherwise straight.
		moved.position = m_target.FlightPath != null
			? m_target.FlightPath.Evaluate(m_fromPosition, m_target.ToPosition, progress)
			: Vector3.Lerp(m_fromPosition, m_target.ToPosition, eased);
		moved.rotation = Quaternion.Slerp(m_fromRotation, m_target.ToRotation, eased);
		moved.localScale = Vector3.Lerp(m_fromScale, m_target.ToScale, eased);

		if (progress >= 1.0f)
		{
			m_target = null;
			m_started = false;
		}
	}
}
