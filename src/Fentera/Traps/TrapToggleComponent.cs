/*
 * Hides this object at Start, then sets it active or inactive as the Trap's progress enters and
 * leaves the window between the two alphas. m_turnOn picks which state applies inside the window,
 * and its opposite applies outside.
 */
using UnityEngine;

namespace Fentera.Traps
{
	public class TrapToggleComponent : TrapComponentBase
	{
		[SerializeField, Range(0, 1)] private float m_activateAlpha;
		[SerializeField, Range(0, 1)] private float m_deactivateAlpha = 1.0f;
		[SerializeField] private bool m_turnOn = true;

		protected Trap Trap => GetComponent<Trap>() ?? ObjectUtils.GetParent<Trap>(transform.parent);
		private Model Model => ModelUtils.GetModel<Trap>(Trap);
		private bool m_applied;

		private void Start()
		{
			m_applied = false;
			// Awake has already registered this component, and the Trap calls OnUpdate on it
			// directly, so updates continue while the object is inactive.
			gameObject.SetActive(false);
		}

		public override void OnUpdate(float a_alpha)
		{
			if (a_alpha > m_activateAlpha && a_alpha < m_deactivateAlpha)
			{
				if (!m_applied)
				{
					Activate();
				}
			}
			else if (m_applied)
			{
				Deactivate();
			}
		}

		private void Activate()
		{
			if (m_applied)
			{
				return;
			}
			m_applied = true;
			gameObject.SetActive(m_turnOn);
		}

		private void Deactivate()
		{
			if (!m_applied)
			{
				return;
			}
			m_applied = false;
			gameObject.SetActive(!m_turnOn);
		}

	}
}
