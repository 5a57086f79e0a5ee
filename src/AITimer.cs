using UnityEngine;

/// <summary>
/// A named timing that depends on how strong a team is: the curve gives the time for a team's
/// combat power (see AIManager.GetAITimerValue).
/// </summary>
[System.Serializable]
public class AITimer
{
	public string id;

	[SerializeField] private AnimationCurve m_timeByPower = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 1.0f);

	public float GetTime(float a_power)
	{
		return m_timeByPower.Evaluate(a_power);
	}
}
