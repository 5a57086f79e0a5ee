/*
 * Records a hit, with its id, effect, world direction, blocking flags and creation time. It turns
 * these into a signed horizontal angle relative to a transform and a vertical level.
 */
using UnityEngine;

//================================================================================

public class StimulusHit : Stimulus
{
	private string m_id = null;
	private CombatEffectHit m_effect = null;
	private Vector3 m_direction;
	private float m_time = 0.0f;
	private bool m_blocked = false;
	private bool m_blockBreaker = false;
	
	public StimulusHit(string a_id, CombatEffectHit a_effect, Vector3 a_direction, bool a_blocked, bool a_blockBreaker)
	{
		m_id = a_id;
		m_effect = a_effect;
		m_direction = a_direction;
		// Timestamped with Time.time at construction.
		m_time = UnityEngine.Time.time;
		m_blocked = a_blocked;
		m_blockBreaker = a_blockBreaker;
	}

	/// <summary>
	/// Takes the id from the effect's HitId, so a_effect must be non-null here.
	/// </summary>
	public StimulusHit(CombatEffectHit a_effect, Vector3 a_direction, bool a_blocked = false, bool a_blockBreaker = false)
	{
		m_id = a_effect.HitId;
		m_effect = a_effect;
		m_direction = a_direction;
		m_time = UnityEngine.Time.time;
		m_blocked = a_blocked;
		m_blockBreaker = a_blockBreaker;
	}

	public string Id { get { return m_id; } }
	public CombatEffectHit Effect { get { return m_effect; } }
	public Vector3 Direction { get { return m_direction; } }
	public float Time { get { return m_time; } }
	public bool Blocked { get { return m_blocked; } }
	public bool BlockBreaker { get { return m_blockBreaker; } }

	public float CalculateAngle(Transform a_transform, bool a_ignoreDirection = false)
	{
		Vector3 a_direction = m_direction;
		a_direction.y = 0.0f;
		// Flattening before normalizing keeps only the horizontal heading.
		a_direction.Normalize();

		if (!a_ignoreDirection)
		{
			Quaternion a_rotation = Quaternion.identity;
			// Left and right hits turn the heading 90 degrees about the up axis in opposite
			// senses; other directions leave it unchanged.
			switch (m_effect.Direction)
			{
			case HitDirection.Left:
				a_rotation = Quaternion.Euler(0.0f, +90.0f, 0.0f);
				break;
			case HitDirection.Right:
				a_rotation = Quaternion.Euler(0.0f, -90.0f, 0.0f);
				break;
			}
			a_direction = a_rotation * a_direction;
		}
		
		float a_angle = MathUtils.QuickAngle(-a_transform.forward, a_direction);
		// The angle is measured from the transform's backward direction and made negative when the
		// heading points to its left, so the sign tells left from right.
		if (Vector3.Dot(a_transform.right, a_direction) < 0.0f)
		{
			a_angle = -a_angle;
		}

		return a_angle;
	}

	/// <summary>
	/// Maps the vertical direction to a level: Upward 2, Normal 1, Gut 0, Downward -1, and anything
	/// else 1.
	/// </summary>
	public float CalculateVerticalDirection()
	{
		switch (m_effect.VerticalDirection)
		{
		case HitDirectionVertical.Upward:
			return +2;
		case HitDirectionVertical.Normal:
			return +1;
		case HitDirectionVertical.Gut:
			return +0;
		case HitDirectionVertical.Downward:
			return -1;
		default:
			return +1;
		}
	}
}
