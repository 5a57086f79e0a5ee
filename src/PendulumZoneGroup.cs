using System;
using System.Collections.Generic;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// One ring of zones on a pendulum: arcs of one size laid side by side across the pendulum's
/// range, left to right, each worth a chance type. A group with a duration slides its zones to
/// and fro by one zone's width, one way in each duration, while the pendulum swings.
/// </summary>
public class PendulumZoneGroup : MonoBehaviour
{
	/// <summary>
	/// The degrees the zones of a group cover, centred on the middle of the swing.
	/// </summary>
	private const float k_range = 70f;

	[Serializable]
	public class Data
	{
		public BBParameter<Pendulum.ArcSize> Size = new BBParameter<Pendulum.ArcSize>(Pendulum.ArcSize._5);

		/// <summary>
		/// The chance type of each zone, from the left; the ring has at most as many zones as its
		/// size.
		/// </summary>
		public List<BBParameter<ChanceType>> Zones = new List<BBParameter<ChanceType>>();

		/// <summary>
		/// Seconds the zones take to slide one way; 0 keeps them still.
		/// </summary>
		public BBParameter<float> Duration = new BBParameter<float>();
	}

	private List<PendulumArc> m_zones = new List<PendulumArc>();
	private float m_duration;
	private float m_zoneAngle;
	private bool m_moving;
	private float m_startTime;
	private float m_stopPhase;
	private bool m_returning;
	private Action<string> m_triggerEffect;

	public List<PendulumArc> Zones { get { return m_zones; } }

	/// <summary>
	/// Seconds the zones take to slide one way (scaled with the pendulum's time multiplier).
	/// </summary>
	public float Duration
	{
		get { return m_duration; }
		set { m_duration = value; }
	}

	/// <summary>
	/// Lays out the zones of a_data with the arc of its size from a_pieces, around a_pivot's
	/// centre, and scales its duration by a_timeMultiplier.
	/// </summary>
	public void Init(Data a_data, Transform a_pivot, Pendulum.PendulumPieces a_pieces, float a_timeMultiplier)
	{
		CleanUp();

		PendulumArc arcPrefab;
		int size;
		switch (a_data.Size.value)
		{
			case Pendulum.ArcSize._2: arcPrefab = a_pieces.m_arc2; size = 2; break;
			case Pendulum.ArcSize._3: arcPrefab = a_pieces.m_arc3; size = 3; break;
			case Pendulum.ArcSize._4: arcPrefab = a_pieces.m_arc4; size = 4; break;
			case Pendulum.ArcSize._5: arcPrefab = a_pieces.m_arc5; size = 5; break;
			case Pendulum.ArcSize._8: arcPrefab = a_pieces.m_arc8; size = 8; break;
			case Pendulum.ArcSize._15: arcPrefab = a_pieces.m_arc15; size = 15; break;
			default: throw new NotSupportedException();
		}

		m_zoneAngle = k_range / size;
		Vector3 centre = transform.InverseTransformPoint(a_pivot.position);
		centre.z = 0f;

		int count = Mathf.Min(size, a_data.Zones.Count);
		for (int i = 0; i < count; i++)
		{
			PendulumArc arc = ObjectUtils.Instantiate(arcPrefab, transform, true);
			arc.transform.localPosition = centre;
			arc.transform.localRotation = Quaternion.Euler(0f, 0f, -k_range * 0.5f + (i + 0.5f) * m_zoneAngle);
			arc.ChanceType = a_data.Zones[i].value;
			m_zones.Add(arc);
		}

		m_duration = a_data.Duration.value * a_timeMultiplier;
		m_stopPhase = 0f;
		m_moving = false;
	}

	/// <summary>
	/// Starts the zones sliding (when the group has a duration) from where they stopped;
	/// a_triggerEffect hears each time they reach an end.
	/// </summary>
	public void Swing(Action<string> a_triggerEffect)
	{
		m_triggerEffect = a_triggerEffect;
		if (m_duration > 0f)
		{
			m_moving = true;
			m_startTime = Time.time - m_stopPhase * m_duration;
		}
	}

	/// <summary>
	/// Holds the zones where they were at a_time.
	/// </summary>
	public void Stop(float a_time)
	{
		if (m_moving)
		{
			m_stopPhase = ((a_time - m_startTime) % (m_duration * 2f)) / m_duration;
			UpdatePosition(a_time);
		}
		m_moving = false;
	}

	void Update()
	{
		if (m_moving)
		{
			UpdatePosition(Time.time);
		}
	}

	void UpdatePosition(float a_time)
	{
		float phase = ((a_time - m_startTime) % (m_duration * 2f)) / m_duration;
		bool returning = phase > 1f;
		if (returning)
		{
			phase = 2f - phase;
		}

		// Each time the zones turn round at an end, the hit effect of this many zones plays.
		if (returning != m_returning && m_triggerEffect != null)
		{
			m_triggerEffect("pendulum_zonemove_start_hit_" + m_zones.Count);
		}
		m_returning = returning;

		transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Lerp(-0.5f, 0.5f, Mathf.SmoothStep(0f, 1f, phase)) * m_zoneAngle);
	}

	/// <summary>
	/// The best chance type of any zone (HugeFailure with none).
	/// </summary>
	public ChanceType GetBestChanceType()
	{
		ChanceType best = ChanceType.HugeFailure;
		for (int i = 0; i < m_zones.Count; i++)
		{
			if (Pendulum.IsChanceBetter(m_zones[i].ChanceType, best))
			{
				best = m_zones[i].ChanceType;
			}
		}
		return best;
	}

	/// <summary>
	/// Adds to a_adjacent the zones either side of a_highlight that share its chance type, so a
	/// run of like zones lights up together.
	/// </summary>
	public void SetAdjacent(List<PendulumArc> a_adjacent, PendulumArc a_highlight)
	{
		int index = m_zones.IndexOf(a_highlight);
		if (index < 0)
		{
			return;
		}

		for (int i = index - 1; i >= 0 && m_zones[i].ChanceType == a_highlight.ChanceType; i--)
		{
			a_adjacent.Add(m_zones[i]);
		}
		for (int i = index + 1; i < m_zones.Count && m_zones[i].ChanceType == a_highlight.ChanceType; i++)
		{
			a_adjacent.Add(m_zones[i]);
		}
	}

	/// <summary>
	/// Removes the zones.
	/// </summary>
	public void CleanUp()
	{
		for (int i = 0; i < m_zones.Count; i++)
		{
			if (m_zones[i] != null)
			{
				Destroy(m_zones[i].gameObject);
			}
		}
		m_zones.Clear();
		m_moving = false;
	}
}
