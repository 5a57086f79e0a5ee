/*
 * Plays named effects on the trap's model as the cycle's progress passes set points. Each OnUpdate
 * shifts progress by an offset and wraps it into [0,1). It triggers the activate effect when
 * progress enters the window between the two alphas and the deactivate effect when it leaves, and
 * m_applied limits each to one call per crossing. A third effect plays once per cycle after
 * m_onceOffAlpha is passed.
 */
using UnityEngine;

namespace Fentera.Traps
{
	public class TrapEffectComponent : TrapComponentBase
	{
		[Header("General Settings")]
		[SerializeField] private float m_alphaOffset;
		[Header("Activate/Deactivate Settings")]
		[SerializeField, Range(0, 1)] private float m_activateAlpha;
		[SerializeField, Range(0, 1)] private float m_deactivateAlpha = 1.0f;
		[SerializeField] private string m_activateEffect;
		[SerializeField] private string m_deactivateEffect;
		[Header("OnceOff Settings")]
		[SerializeField, Range(0, 1)] private float m_onceOffAlpha = 0.5f;
		[SerializeField] private string m_onceOffEffect;

		protected Trap Trap => GetComponent<Trap>() ?? ObjectUtils.GetParent<Trap>(transform.parent);
		private Model Model => ModelUtils.GetModel<Trap>(Trap);
		private EffectSet EffectSet => EffectUtils.GetEffectSet<Trap>(Trap);
		private bool m_applied;
		private bool m_onceOffPlayed;
		private float m_onceOffPlayedAtAlpha = 1.0f;
		private EffectContext m_effectContext;

		private void Start()
		{
			// Position and rotation are captured once, at Start.
			m_effectContext = new EffectContext
			{
				Transform = transform,
				Position = transform.position,
				Rotation = transform.rotation,
			};
		}

		public override void OnUpdate(float a_alpha)
		{
			// Example: an offset of 0.3 and an alpha of 0.9 give 1.2 % 1 = 0.2.
			a_alpha += m_alphaOffset;
			a_alpha %= 1.0f;

			// Both bounds are strict, so an alpha exactly on an edge counts as outside the window.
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

			// Progress that drops below the alpha at which the once-off last played means the
			// cycle has wrapped, so the once-off is armed again. Example: if it played at 0.6,
			// then 0.7 keeps it played, and 0.1 on the next cycle re-arms it.
			if (a_alpha < m_onceOffPlayedAtAlpha)
			{
				m_onceOffPlayed = false;
			}

			if (!m_onceOffPlayed && a_alpha > m_onceOffAlpha)
			{
				m_onceOffPlayedAtAlpha = a_alpha;
				PlayOnceOff();
			}
		}

		private void Activate()
		{
			if (m_applied)
			{
				return;
			}
			m_applied = true;
			if (!string.IsNullOrEmpty(m_activateEffect))
			{
				EffectSet.Trigger(m_activateEffect, Model, m_effectContext);
			}
		}

		private void Deactivate()
		{
			if (!m_applied)
			{
				return;
			}
			m_applied = false;
			if (!string.IsNullOrEmpty(m_deactivateEffect))
			{
				EffectSet.Trigger(m_deactivateEffect, Model, m_effectContext);
			}
		}

		private void PlayOnceOff()
		{
			if (m_onceOffPlayed)
			{
				return;
			}
			m_onceOffPlayed = true;
			if (string.IsNullOrEmpty (m_onceOffEffect)) {
				return;
			}
			EffectSet.Trigger(m_onceOffEffect, Model, m_effectContext);
		}
	}
}
