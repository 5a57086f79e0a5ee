/*
 * Moves this object out from its starting local position and back once per cycle. Offset progress
 * is folded into a triangle wave that rises from 0 to 1 over the first half of the cycle and falls
 * back over the second. The wave is shaped by the curve and then scales m_movementPerCycle.
 */
using UnityEngine;

namespace Fentera.Traps
{
	public class TrapOscillatePositionComponent : TrapComponentBase
	{
		[SerializeField] private float m_alphaOffset;
		[SerializeField] private Vector3 m_movementPerCycle = Vector3.zero;
		[SerializeField] private AnimationCurve m_movementCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
		[SerializeField] private bool m_randomizeCurveContribution;

		private Vector3 m_initialPosition;
		private float m_curveContribution;

		protected override void Awake()
		{
			base.Awake();
			m_initialPosition = transform.localPosition;
			if (m_randomizeCurveContribution)
			{
				// This is drawn once per instance, so objects with the flag blend the curve by
				// different amounts and move out of step.
				m_curveContribution = UnityEngine.Random.Range(0.0f, 1.0f);
			}
		}

		public override void OnUpdate(float a_alpha)
		{
			a_alpha += m_alphaOffset;
			a_alpha %= 1.0f;
			if (Mathf.Approximately(a_alpha, 0.0f))
			{
				transform.localPosition = m_initialPosition;
				return;
			}
			float curve = 0.0f;
			if (a_alpha < 0.5f)
			{
				// Example: alpha 0.25 gives 0.5, alpha 0.5 gives 1, and alpha 0.75 gives 1 - 0.5 =
				// 0.5.
				curve = a_alpha * 2.0f;
			}
			else
			{
				curve = 1.0f - ((a_alpha - 0.5f) * 2.0f);
			}
			if (m_randomizeCurveContribution)
			{
				// A contribution of 0 keeps the plain triangle, and 1 uses the full curve.
				curve = Mathf.Lerp(curve, m_movementCurve.Evaluate(curve), m_curveContribution);
			}
			else
			{
				curve = m_movementCurve.Evaluate(curve);
			}
			curve = Mathf.Clamp01(curve);
			transform.localPosition = m_initialPosition + (m_movementPerCycle * curve);
		}
	}
}
