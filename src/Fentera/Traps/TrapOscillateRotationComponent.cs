/*
 * Swings this object's local rotation out by up to m_rotationPerCycle degrees and back once per
 * cycle. It uses a triangle wave on the Trap's progress, shaped by the curve, and applies no alpha
 * offset.
 */
using UnityEngine;

namespace Fentera.Traps
{
	public class TrapOscillateRotationComponent : TrapComponentBase
	{
		[SerializeField] private Vector3 m_rotationPerCycle = Vector3.zero;
		[SerializeField] private AnimationCurve m_movementCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);

		private Quaternion m_initialRotation;

		protected override void Awake()
		{
			base.Awake();
			m_initialRotation = transform.localRotation;
		}

		public override void OnUpdate(float a_alpha)
		{
			if (Mathf.Approximately(a_alpha, 0.0f))
			{
				transform.localRotation = m_initialRotation;
				return;
			}

			float curve = 0.0f;
			if (a_alpha < 0.5f)
			{
				curve = a_alpha * 2.0f;
			}
			else
			{
				curve = 1.0f - ((a_alpha - 0.5f) * 2.0f);
			}

			curve = m_movementCurve.Evaluate(curve);
			curve = Mathf.Clamp01(curve);

			// The Euler offset is multiplied after the starting rotation, so the object turns
			// about its own local axes.
			transform.localRotation = m_initialRotation * Quaternion.Euler(m_rotationPerCycle.x * curve, m_rotationPerCycle.y * curve, m_rotationPerCycle.z * curve);
		}
	}
}
