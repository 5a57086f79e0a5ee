/*
 * Scales this object from its starting local scale towards that scale multiplied per axis by
 * m_scaleChange, as offset progress runs through a cycle.
 */
using UnityEngine;

namespace Fentera.Traps
{
	public class TrapScaleComponent : TrapComponentBase
	{
		[SerializeField] private float m_alphaOffset;
		[SerializeField] private Vector3 m_scaleChange = Vector3.one;
		[SerializeField] private AnimationCurve m_movementCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

		private Vector3 m_initialScale;
		private Vector3 m_targetScale;

		protected override void Awake()
		{
			base.Awake();
			m_initialScale = transform.localScale;
			// Example: a start of (2,2,2) and a change of (1,1.5,1) give a target of (2,3,2).
			m_targetScale = new Vector3(
				m_initialScale.x * m_scaleChange.x,
				m_initialScale.y * m_scaleChange.y,
				m_initialScale.z * m_scaleChange.z);
		}

		public override void OnUpdate(float a_alpha)
		{
			a_alpha += m_alphaOffset;
			a_alpha %= 1.0f;

			a_alpha = m_movementCurve.Evaluate(Mathf.Clamp01(a_alpha));
			// Wrapped progress returns to 0, so the scale snaps back to its start at that point in
			// the cycle.
			transform.localScale = Vector3.Lerp(m_initialScale, m_targetScale, a_alpha);
		}

		public override void OnCycleComplete()
		{
		}
	}
}
