// Stand-in for GoTween (GoKit tween library): a tween of one target over a duration. Go advances it
// each frame: after its delay the properties take their start values, then each frame they are set
// for the eased time; iterations restart from the start values, and the last one ends exactly on
// the end values. A tween whose engine-object target was destroyed stops.
using System.Collections.Generic;
using UnityEngine;

public class GoTween : AbstractGoTween
{
    private readonly object m_target;
    private readonly GoEaseType m_easeType;
    private readonly float m_delay;
    private readonly int m_iterations;
    private readonly List<AbstractTweenProperty> m_tweenProperties = new List<AbstractTweenProperty>();
    private float m_elapsedDelay;
    private float m_elapsed;
    private bool m_started;
    private bool m_complete;

    internal GoTween(object a_target, float a_duration, GoTweenConfig a_config)
        : base(a_duration)
    {
        m_target = a_target;
        m_easeType = a_config.easeType;
        m_delay = a_config.delay;
        m_iterations = a_config.iterations;
        foreach (AbstractTweenProperty configProperty in a_config.tweenProperties)
        {
            AbstractTweenProperty tweenProperty = configProperty.copyForTween();
            if (tweenProperty.validateTarget(a_target))
            {
                tweenProperty.init(this);
                m_tweenProperties.Add(tweenProperty);
            }
            else
            {
                Debug.LogWarning("GoTween: " + configProperty.GetType().Name + " cannot drive a target of type " + (a_target == null ? "null" : a_target.GetType().Name) + "; it is left out.");
            }
        }
    }

    public object target
    {
        get
        {
            return m_target;
        }
    }

    /// <summary>
    /// Whether the tween runs from its end values to the target's current ones. Every tween here
    /// comes from Go.to, so this is false.
    /// </summary>
    public bool isFrom
    {
        get
        {
            return false;
        }
    }

    internal GoEaseType easeType
    {
        get
        {
            return m_easeType;
        }
    }

    /// <summary>
    /// Advances the tween; true once it has completed (or its target was destroyed) on this call.
    /// </summary>
    internal bool update(float a_deltaTime)
    {
        if (m_complete)
        {
            return false;
        }
        if (m_target is Object && (Object)m_target == null)
        {
            m_complete = true;
            return true;
        }

        if (m_elapsedDelay < m_delay)
        {
            m_elapsedDelay += a_deltaTime;
            if (m_elapsedDelay < m_delay)
            {
                return false;
            }
            a_deltaTime = m_elapsedDelay - m_delay;
        }

        if (!m_started)
        {
            m_started = true;
            foreach (AbstractTweenProperty tweenProperty in m_tweenProperties)
            {
                tweenProperty.prepareForUse();
            }
        }

        m_elapsed += a_deltaTime;
        if (m_iterations >= 0 && m_elapsed >= duration * m_iterations)
        {
            foreach (AbstractTweenProperty tweenProperty in m_tweenProperties)
            {
                tweenProperty.tick(duration);
            }
            m_complete = true;
            return true;
        }

        float iterationTime = (duration > 0f) ? m_elapsed % duration : 0f;
        foreach (AbstractTweenProperty tweenProperty in m_tweenProperties)
        {
            tweenProperty.tick(iterationTime);
        }
        return false;
    }
}
