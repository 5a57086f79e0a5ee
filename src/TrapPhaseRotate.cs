/*
 * Turns a transform by a fixed Euler rotation over m_duration seconds, following the curve, then
 * sets the end pose.
 */
using System.Collections;
using UnityEngine;

public class TrapPhaseRotate : TrapPhase
{
	[SerializeField] private Transform m_transform;
	[SerializeField] private Vector3 m_rotation;
	[SerializeField] private float m_duration;
	[SerializeField] private AnimationCurve m_curve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

	protected override IEnumerator Process()
	{
		Quaternion startQuat = m_transform.localRotation;
		// The offset is multiplied on the left, so the object turns about its parent's axes rather
		// than its own.
		Quaternion targetQuat = Quaternion.Euler(m_rotation) * startQuat;
		float startTime = Time.time;
		while (Time.time - startTime < m_duration)
		{
			float lerpedTime = Mathf.Clamp01((Time.time - startTime) / m_duration);
			lerpedTime = Mathf.Clamp01(m_curve.Evaluate(lerpedTime));
			m_transform.localRotation = Quaternion.Slerp(startQuat, targetQuat, lerpedTime);
			yield return null;
		}
		// The loop can stop short of 1, so the final pose is set from the curve's value at 1. With
		// a duration of zero the loop is skipped and only this step runs.
		float finalLerpedTime = Mathf.Clamp01(m_curve.Evaluate(1.0f));
		m_transform.localRotation = Quaternion.Slerp(startQuat, targetQuat, finalLerpedTime);
	}
}
