using UnityEngine;

/// <summary>
/// Tween property that drives a light's colour to an end colour (or by an amount, when
/// relative).
/// </summary>
public class LightColorTween : AbstractTweenProperty
{
    private readonly Color m_endValue;
    private Light m_target;
    private Color m_startValue;
    private Color m_changeInValue;

    public LightColorTween(Color a_endValue, bool a_isRelative = false)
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
        m_startValue = m_target.color;
        // The start is read when the tween is prepared, not when it is built, so it begins from
        // the light's colour at that time. A relative end colour is added to the start.
        m_changeInValue = _isRelative ? m_endValue : new Color(m_endValue.r - m_startValue.r, m_endValue.g - m_startValue.g, m_endValue.b - m_startValue.b, m_endValue.a - m_startValue.a);
    }

    public override void tick(float totalElapsedTime)
    {
        // The ease gives progress from 0 to 1, and all four channels move by that same amount.
        float t = _easeFunction(totalElapsedTime, 0f, 1f, _ownerTween.duration);
        m_target.color = new Color(
            m_startValue.r + m_changeInValue.r * t,
            m_startValue.g + m_changeInValue.g * t,
            m_startValue.b + m_changeInValue.b * t,
            m_startValue.a + m_changeInValue.a * t);
    }
}
