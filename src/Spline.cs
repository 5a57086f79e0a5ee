using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Catmull-Rom curve through a list of points. Time 0 is the first point and 1 the last, each
/// span between two points taking an equal share of the time.
/// </summary>
public class Spline
{
	private readonly List<Vector3> m_points;

	public Spline()
	{
		m_points = new List<Vector3>();
	}

	public Spline(int a_capacity)
	{
		m_points = new List<Vector3>(a_capacity);
	}

	/// <summary>
	/// A curve needs at least two points.
	/// </summary>
	public bool IsValid
	{
		get { return m_points.Count >= 2; }
	}

	public void Add(Vector3 a_point)
	{
		m_points.Add(a_point);
	}

	public void RemoveFirst()
	{
		m_points.RemoveAt(0);
	}

	public void Clear()
	{
		m_points.Clear();
	}

	/// <summary>
	/// Makes the curve go through these points, in order.
	/// </summary>
	public void Build(IEnumerable<Vector3> a_points)
	{
		m_points.Clear();
		m_points.AddRange(a_points);
	}

	public Vector3 GetPointAtTime(float a_time)
	{
		if (m_points.Count == 0)
		{
			return Vector3.zero;
		}
		if (m_points.Count == 1)
		{
			return m_points[0];
		}

		int spans = m_points.Count - 1;
		float position = Mathf.Clamp01(a_time) * spans;
		int span = Mathf.Min((int)position, spans - 1);
		float t = position - span;

		Vector3 p0 = m_points[Mathf.Max(span - 1, 0)];
		Vector3 p1 = m_points[span];
		Vector3 p2 = m_points[span + 1];
		Vector3 p3 = m_points[Mathf.Min(span + 2, spans)];

		float t2 = t * t;
		float t3 = t2 * t;
		return 0.5f * ((2f * p1)
			+ (p2 - p0) * t
			+ (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2
			+ (3f * p1 - p0 - 3f * p2 + p3) * t3);
	}

	/// <summary>
	/// The point of the curve nearest to a_position, found by sampling each span and refining
	/// around the best sample.
	/// </summary>
	public Vector3 GetClosestPointOnCurve(Vector3 a_position)
	{
		const int k_samplesPerSpan = 16;
		int samples = Mathf.Max(1, (m_points.Count - 1) * k_samplesPerSpan);

		float bestTime = 0f;
		float bestDistance = float.MaxValue;
		for (int i = 0; i <= samples; i++)
		{
			float time = (float)i / samples;
			float distance = (GetPointAtTime(time) - a_position).sqrMagnitude;
			if (distance < bestDistance)
			{
				bestDistance = distance;
				bestTime = time;
			}
		}

		// Halving the search step around the best time homes in on the closest point.
		float step = 1f / samples;
		for (int i = 0; i < 8; i++)
		{
			step *= 0.5f;
			float before = Mathf.Clamp01(bestTime - step);
			float after = Mathf.Clamp01(bestTime + step);
			float beforeDistance = (GetPointAtTime(before) - a_position).sqrMagnitude;
			float afterDistance = (GetPointAtTime(after) - a_position).sqrMagnitude;
			if (beforeDistance < bestDistance)
			{
				bestDistance = beforeDistance;
				bestTime = before;
			}
			if (afterDistance < bestDistance)
			{
				bestDistance = afterDistance;
				bestTime = after;
			}
		}

		return GetPointAtTime(bestTime);
	}
}
