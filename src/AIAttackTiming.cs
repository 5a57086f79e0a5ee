using UnityEngine;

/// <summary>
/// The wait between two attacks of one kind on a target, picked between the minimum and the
/// maximum.
/// </summary>
[System.Serializable]
public class AIAttackTiming
{
	[SerializeField] private float m_minInterval = 1.0f;
	[SerializeField] private float m_maxInterval = 3.0f;

	public float GetInterval()
	{
		return Random.Range(m_minInterval, m_maxInterval);
	}
}
