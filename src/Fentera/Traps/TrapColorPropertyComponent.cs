/*
 * Drives one color property of a material from the trap's cycle progress: OnUpdate shifts the
 * incoming alpha by an offset, wraps it, maps it through a curve and lerps between two HDR colors.
 */
using UnityEngine;

namespace Fentera.Traps
{
    public class TrapColorPropertyComponent : TrapComponentBase
    {
        [SerializeField]
        private Material m_material;

        [SerializeField]
        private string m_propertyName;

        [SerializeField, ColorUsage(true, true, 0f, 100f, 0f, 10f)]
        private Color m_fromColor = Color.white;

        [SerializeField, ColorUsage(true, true, 0f, 100f, 0f, 10f)]
        private Color m_toColor = Color.white;

        [SerializeField]
        private AnimationCurve m_propertyCurve = AnimationCurve.Linear(0, 0, 1, 1);

        [SerializeField]
        private float m_alphaOffset;

        private int m_propertyID;

        protected override void Awake()
        {
            base.Awake();

            // Computed once here, so m_propertyName must be set before Awake.
            m_propertyID = Shader.PropertyToID(m_propertyName);
        }

        public override void OnUpdate(float a_alpha)
        {
            a_alpha += m_alphaOffset;

            // if the offset goes over 1.0 wrap it back for the animation curve
            a_alpha %= 1;

            m_material.SetColor(m_propertyID, Color.Lerp(m_fromColor, m_toColor, m_propertyCurve.Evaluate(Mathf.Clamp01(a_alpha))));
        }

        public override void OnCycleComplete()
        {

        }
    }
}
