using UnityEngine;

/// <summary>
/// The course a card flies between two places: how far it rises (or sinks) and swings sideways
/// along the way, and how its progress is eased.
/// </summary>
public class FlightPath : MonoBehaviour
{
	/// <summary>
	/// Height added over the flight, from 0 (start) to 1 (end).
	/// </summary>
	[SerializeField] private AnimationCurve m_height = AnimationCurve.Linear(0f, 0f, 1f, 0f);
	/// <summary>
	/// Sideways offset over the flight, at right angles to the line flown.
	/// </summary>
	[SerializeField] private AnimationCurve m_sideways = AnimationCurve.Linear(0f, 0f, 1f, 0f);
	/// <summary>
	/// Progress along the line over the flight.
	/// </summary>
	[SerializeField] private AnimationCurve m_progress = AnimationCurve.Linear(0f, 0f, 1f, 1f);

	/// <summary>
	/// The position a_t (0 to 1) of the way through the flight from a_from to a_to.
	/// </summary>
	public Vector3 Evaluate(Vector3 a_from, Vector3 a_to, float a_t)
	{
		Vector3 line = a_to - a_from;
		Vector3 side = Vector3.Cross(Vector3.up, line).normalized;
		return Vector3.Lerp(a_from, a_to, m_progress.Evaluate(a_t))
			+ Vector3.up * m_height.Evaluate(a_t)
			+ side * m_sideways.Evaluate(a_t);
	}
}
