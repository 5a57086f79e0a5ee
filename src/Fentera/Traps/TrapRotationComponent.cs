/*
 * Spins this object by m_rotationsPerCycle turns on each axis over a cycle. Clamped progress is
 * mapped through the curve, and the Euler angles are interpolated.
 */
using UnityEngine;

namespace Fentera.Traps
{
	public class TrapRotationComponent : TrapComponentBase
	{
		[SerializeField] private Vector3 m_rotationsPerCycle = Vector3.zero;
		[SerializeField] private AnimationCurve m_movementCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

		private Quaternion m_initialRotation;
		private Vector3 m_targetRotationEuler = Vector3.zero;
		private Vector3 m_previousRotationEuler = Vector3.zero;

		protected override void Awake()
		{
			base.Awake();
			m_initialRotation = transform.localRotation;
			// Example: 0.5 rotations on y gives 180 degrees, and whole turns give multiples of
			// 360, so the end pose matches the start.
			m_targetRotationEuler = new Vector3(
				360.0f * m_rotationsPerCycle.x,
				360.0f * m_rotationsPerCycle.y,
				360.0f * m_rotationsPerCycle.z);
		}

		public override void OnUpdate(float a_alpha)
		{
			a_alpha = m_movementCurve.Evaluate(Mathf.Clamp01(a_alpha));
			// Euler angles are lerped rather than quaternions slerped, so angles beyond 360 count
			// as extra turns.
			transform.localRotation = m_initialRotation * Quaternion.Euler(Vector3.Lerp(m_previousRotationEuler, m_targetRotationEuler, a_alpha));
		}

		public override void OnCycleComplete()
		{
		}
	}
}
