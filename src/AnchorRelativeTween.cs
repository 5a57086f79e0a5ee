/*
 * Tweens the relative value of a UIRect.AnchorPoint. init keeps the target and prepareForUse reads
 * its current value to fix start, end and difference. tick then writes start plus difference times
 * the eased fraction of the duration each frame, so prepareForUse has to run before tick.
 */
using UnityEngine;

public class AnchorRelativeTween : AbstractTweenProperty
{
    private UIRect.AnchorPoint m_target;
    private float m_originalEndValue;
    private float m_startValue;
    private float m_endValue;
    private float m_diffValue;

    public AnchorRelativeTween(float a_endValue, bool a_isRelative = false)
        :base(a_isRelative)
    {
        m_originalEndValue = a_endValue;
    }

    public override bool validateTarget(object target) 
    {
        return (target is UIRect.AnchorPoint);
    }

    public override void init(GoTween owner) 
    {
        var targeting = owner.target as UIRect.AnchorPoint;
        if (targeting != null)
        {
            m_target = targeting;
        }

        base.init(owner);
    }

	public override void prepareForUse()
	{
        //reset end value - in case we are kicked off from a Go.pingPongTo
        m_endValue = m_originalEndValue;

        // For a from-tween the given value becomes the start and the target's current value the
        // end. With current 0.2 and given 0.8 it runs from 0.8 to 0.2.
        if (_ownerTween.isFrom)
        {
            m_startValue = m_endValue;
            m_endValue = m_target.relative;
        }
        else
        {
            m_startValue = m_target.relative;
        }

        // In relative mode the given value is the offset itself. With start 0.3 and given 0.2 it
        // ends at 0.5.
        if (_isRelative && !_ownerTween.isFrom)
			m_diffValue = m_endValue;
		else
			m_diffValue = m_endValue - m_startValue;
	}

	public override void tick(float totalElapsedTime)
	{
		var easedTime = _easeFunction(totalElapsedTime, 0f, 1f, _ownerTween.duration);
        float newValue = m_startValue + (m_diffValue * easedTime);

        m_target.relative = newValue;
    }
}
