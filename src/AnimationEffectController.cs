using UnityEngine;

/// <summary>
/// Controls lifetime of an effect that is simply an animation.
/// Any animation triggered by this object should loop in an Animation Component.
/// The component on the same game object as this one.
/// </summary>
/// <remarks>
/// The EffectController components contain logic about what the effect should be doing
/// at a particular moment in its lifetime.  For example, the PointLightController
/// determines when the light should be on.  The AnimationEffectController determines when
/// the animation on the gameobject has completed and it should be destroyed.
/// </remarks>
public class AnimationEffectController : EffectController
{
    [SerializeField]
    private Animation m_animation;

    [SerializeField]
    private float m_minimumDuration;

    private float m_time;

    /// <summary>
    /// Done only when the animation has stopped and the minimum duration since the last enable has
    /// passed. A missing animation skips both checks, but the base controller must also be done.
    /// </summary>
    public override bool IsDone
    {
        get
        {
            return
                (null == m_animation ||
                 (!m_animation.isPlaying && (Time.time - m_time) >= m_minimumDuration)) &&
                base.IsDone;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Reset on each enable, so a reused effect times its minimum duration from when it was
        // re-enabled.
        m_time = Time.time;
    }

    public override EffectChannel Channel()
    {
        return EffectChannel.Visual;
    }
}
