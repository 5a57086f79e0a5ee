using UnityEngine;

/// <summary>
/// Tween property that drives a light's intensity to an end value (or by an amount, when
/// relative).
/// </summary>
public class LightIntensityPropertyTween : AbstractTweenProperty
{
    private readonly float m_endValue;
    private Light m_target;
    private float m_startValue;
    private float m_changeInValue;

    public LightIntensityPropertyTween(float a_endValue, bool a_isRelative = false)
        : base(a_isRelative)
    {
        m_endValue = a_endValue;
    }

    public override bool validateTarget(object target)
    {
        return target is Light;
    }

    public override void init(GoTween owner)
    {
        m_target = (Light)owner.target;
        base.init(owner);
    }

    public override void prepareForUse()
    {
        m_startValue = m_target.intensity;
        // A relative end value is an offset. From a start of 2, a relative 3 ends at 5, and an
        // absolute 3 is a change of 1.
        m_changeInValue = _isRelative ? m_endValue : m_endValue - m_startValue;
    }

    public override void tick(float totalElapsedTime)
    {
        // Unlike the colour tween, the ease is given the start and the change and returns the
        // intensity itself.
        m_target.intensity = _easeFunction(totalElapsedTime, m_startValue, m_changeInValue, _ownerTween.duration);
    }
}
