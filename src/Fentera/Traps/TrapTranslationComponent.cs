/*
 * Slides this object from its starting local position towards that position plus
 * m_movementPerCycle, as offset progress runs through the cycle, shaped by the curve.
 */
using UnityEngine;

namespace Fentera.Traps
{
	public class TrapTranslationComponent : TrapComponentBase
	{
		[SerializeField] private float m_alphaOffset;
		[SerializeField] private Vector3 m_movementPerCycle = Vector3.zero;
		[SerializeField] private AnimationCurve m_movementCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

		private Vector3 m_initialPosition;
		private Vector3 m_targetPosition;

		protected override void Awake()
		{
			base.Awake();
			m_initialPosition = transform.localPosition;
			m_targetPosition = m_initialPosition + m_movementPerCycle;
		}

		public override void OnUpdate(float a_alpha)
		{
			a_alpha += m_alphaOffset;
			a_alpha %= 1.0f;

			a_alpha = m_movementCurve.Evaluate(Mathf.Clamp01(a_alpha));
			// The unclamped lerp lets curve values below 0 or above 1 overshoot the two end
			// points.
			transform.localPosition = Vector3.LerpUnclamped(m_initialPosition, m_targetPosition, a_alpha);
		}

		public override void OnCycleComplete()
		{
		}
	}
}
