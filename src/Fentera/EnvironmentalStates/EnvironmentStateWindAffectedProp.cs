using UnityEngine;

namespace Fentera.EnvironmentalStates
{
	/// <summary>
	/// Sways in the wind of the current environment state, around the rotation it was placed
	/// with. The environment state manager moves it each frame while it is enabled.
	/// </summary>
	public class EnvironmentStateWindAffectedProp : MonoBehaviour
	{
		[SerializeField] private Vector3 m_swayAxis = Vector3.forward;
		[SerializeField] private float m_maxSwayDegrees = 10f;
		[SerializeField] private float m_swaySpeed = 1f;

		private Quaternion m_restRotation;
		private float m_phase;

		private void Awake()
		{
			m_restRotation = transform.localRotation;
			// Props placed side by side do not sway in step.
			m_phase = Random.Range(0f, Mathf.PI * 2f);
		}

		private void OnEnable()
		{
			if (EnvironmentStateManager.Instance != null)
			{
				EnvironmentStateManager.Instance.AddWindAffectedProp(this);
			}
		}

		private void OnDisable()
		{
			transform.localRotation = m_restRotation;
			if (EnvironmentStateManager.Instance != null)
			{
				EnvironmentStateManager.Instance.RemoveWindAffectedProp(this);
			}
		}

		public void UpdateMovement()
		{
			EnvironmentState state = EnvironmentStateManager.Instance != null ? EnvironmentStateManager.Instance.CurrentState : null;
			float strength = state != null ? WindStrength(state.WindAmount) : 0f;
			float angle = Mathf.Sin(Time.time * m_swaySpeed + m_phase) * m_maxSwayDegrees * strength;
			transform.localRotation = m_restRotation * Quaternion.AngleAxis(angle, m_swayAxis);
		}

		private static float WindStrength(EnvironmentStateWindAmount a_windAmount)
		{
			switch (a_windAmount)
			{
				case EnvironmentStateWindAmount.Low:
					return 0.25f;
				case EnvironmentStateWindAmount.Medium:
					return 0.5f;
				case EnvironmentStateWindAmount.High:
					return 1f;
				default:
					return 0f;
			}
		}
	}
}
