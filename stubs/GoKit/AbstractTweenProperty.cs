// Stand-in for AbstractTweenProperty (GoKit tween library): one value a tween drives. Subclasses
// check the target, take their start values in prepareForUse and set the eased value in tick.
// Each tween works on its own copy of the properties of its config, so a config may be reused.
using System;

public abstract class AbstractTweenProperty
{
    protected bool _isRelative;
    protected GoTween _ownerTween;
    protected Func<float, float, float, float, float> _easeFunction;

    protected AbstractTweenProperty(bool a_isRelative = false)
    {
        _isRelative = a_isRelative;
    }

    /// <summary>
    /// Whether this property can drive the target. A property that answers false is left out of
    /// the tween.
    /// </summary>
    public virtual bool validateTarget(object target)
    {
        return true;
    }

    /// <summary>
    /// Binds the property to its tween and takes the tween's easing.
    /// </summary>
    public virtual void init(GoTween owner)
    {
        _ownerTween = owner;
        _easeFunction = GoTweenUtils.easeFunctionForType(owner.easeType);
    }

    /// <summary>
    /// Called when the tween starts, after its delay: reads the start values.
    /// </summary>
    public abstract void prepareForUse();

    /// <summary>
    /// Sets the value for the time elapsed in the current iteration.
    /// </summary>
    public abstract void tick(float totalElapsedTime);

    internal AbstractTweenProperty copyForTween()
    {
        return (AbstractTweenProperty)MemberwiseClone();
    }
}
