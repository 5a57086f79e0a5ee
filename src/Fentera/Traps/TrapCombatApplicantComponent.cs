using UnityEngine;

namespace Fentera.Traps
{
    /// <summary>
    /// Applies a manual combat applicant while the trap's cycle alpha lies strictly inside a window
    /// and reverts it outside that window. m_applied pairs each Apply with one Revert, so an alpha
    /// that stays inside the window does not re-apply. Effects are resolved through the Trap found
    /// on this object or its parents.
    /// </summary>
    public class TrapCombatApplicantComponent : TrapComponentBase
    {
        [SerializeField, Range(0, 1)]
        private float m_activateAlpha;

        [SerializeField]
        private string m_activateEffect;

        [SerializeField]
        private string m_deactivateEffect;

        [SerializeField, Range(0, 1)]
        private float m_deactivateAlpha = 1;

        private bool m_applied;

        protected Trap Trap
        {
            get
            {
                // Looks on this object first and searches from the parent transform only when no
                // Trap is here; Model and EffectSet both go through this lookup.
                return (GetComponent<Trap>() ?? ObjectUtils.GetParent<Trap>(transform.parent));
            }
        }

        private Model Model
        {
            get
            {
                return ModelUtils.GetModel<Trap>(Trap);
            }
        }

        private EffectSet EffectSet
        {
            get
            {
                return EffectUtils.GetEffectSet<Trap>(Trap);
            }
        }

        private CombatApplicantManual CombatApplicant
        {
            get
            {
                return (GetComponent<CombatApplicantManual>() ?? ObjectUtils.GetParent<CombatApplicantManual>(transform.parent));
            }
        }

        public override void OnUpdate(float a_alpha)
        {
            // Both bounds are exclusive: with 0.2 and 0.8, an alpha of 0.5 applies once, while 0.2
            // or 0.9 reverts if applied.
            if (a_alpha > m_activateAlpha && a_alpha < m_deactivateAlpha)
            {
                if (!m_applied)
                {
                    Apply();
                }
            }

            else if (m_applied)
            {
                Revert();
            }
        }

        public override void OnDisable()
        {
            // Ensures a disable during the window leaves no applied effect behind; Revert returns
            // at once when nothing was applied.
            Revert();
        }

        private void Apply()
        {
            if (m_applied)
            {
                return;
            }

            m_applied = true;

            CombatApplicant.Apply(CombatApplicant.GetTarget(null), transform);

            if (!string.IsNullOrEmpty(m_activateEffect))
            {
                EffectSet.Trigger(m_activateEffect, Model);
            }
        }

        private void Revert()
        {
            if (!m_applied)
            {
                return;
            }

            m_applied = false;

            CombatApplicant.Revert(CombatApplicant.GetTarget(null));

            if (!string.IsNullOrEmpty(m_deactivateEffect))
            {
                EffectSet.Trigger(m_deactivateEffect, Model);
            }
        }
    }
}
