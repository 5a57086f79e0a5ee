using UnityEngine;

/// <summary>
/// The beat of melee attacks on one target: the wait between two attacks, picked between the
/// minimum and the maximum and scaled by the beat multiplier of the faction that attacked last.
/// </summary>
[System.Serializable]
public class AIBeatData
{
	[SerializeField] private float m_minInterval = 1.0f;
	[SerializeField] private float m_maxInterval = 2.0f;

	public float GetInterval(AIManager.BeatMultiplier a_multiplier)
	{
		float min = m_minInterval;
		float max = m_maxInterval;
		if (a_multiplier != null)
		{
			min *= a_multiplier.Min;
			max *= a_multiplier.Max;
		}
		return Random.Range(min, max);
	}
}
