// Stand-in for GoTweenConfig (GoKit tween library): what a tween drives and how, built by
// chaining. Go.to gives each tween its own copy of the properties, so one config may start many.
using System.Collections.Generic;
using UnityEngine;

public class GoTweenConfig
{
    private readonly List<AbstractTweenProperty> m_tweenProperties = new List<AbstractTweenProperty>();
    private float m_delay;
    private int m_iterations = 1;
    private GoEaseType m_easeType = GoEaseType.Linear;

    internal List<AbstractTweenProperty> tweenProperties
    {
        get
        {
            return m_tweenProperties;
        }
    }

    internal float delay
    {
        get
        {
            return m_delay;
        }
    }

    internal int iterations
    {
        get
        {
            return m_iterations;
        }
    }

    internal GoEaseType easeType
    {
        get
        {
            return m_easeType;
        }
    }

    public GoTweenConfig addTweenProperty(AbstractTweenProperty a_tweenProp)
    {
        m_tweenProperties.Add(a_tweenProp);
        return this;
    }

    public GoTweenConfig clearProperties()
    {
        m_tweenProperties.Clear();
        return this;
    }

    /// <summary>
    /// Tweens the target's world position (its "position" member).
    /// </summary>
    public GoTweenConfig position(Vector3 a_endValue, bool a_isRelative = false)
    {
        return addTweenProperty(new ReflectedTweenProperty("position", a_endValue, a_isRelative));
    }

    /// <summary>
    /// Tweens the target's "localPosition" member.
    /// </summary>
    public GoTweenConfig localPosition(Vector3 a_endValue, bool a_isRelative = false)
    {
        return addTweenProperty(new ReflectedTweenProperty("localPosition", a_endValue, a_isRelative));
    }

    /// <summary>
    /// Tweens the target's "localScale" member.
    /// </summary>
    public GoTweenConfig scale(Vector3 a_endValue)
    {
        return addTweenProperty(new ReflectedTweenProperty("localScale", a_endValue, false));
    }

    /// <summary>
    /// Tweens the target's "localScale" member to the same value on every axis.
    /// </summary>
    public GoTweenConfig scale(float a_endValue)
    {
        return scale(new Vector3(a_endValue, a_endValue, a_endValue));
    }

    public GoTweenConfig floatProp(string a_propertyName, float a_endValue, bool a_isRelative)
    {
        return addTweenProperty(new ReflectedTweenProperty(a_propertyName, a_endValue, a_isRelative));
    }

    public GoTweenConfig vector2Prop(string a_propertyName, Vector2 a_endValue)
    {
        return addTweenProperty(new ReflectedTweenProperty(a_propertyName, a_endValue, false));
    }

    public GoTweenConfig vector4Prop(string a_propertyName, Vector4 a_endValue)
    {
        return addTweenProperty(new ReflectedTweenProperty(a_propertyName, a_endValue, false));
    }

    /// <summary>
    /// Seconds to wait before the tween starts.
    /// </summary>
    public GoTweenConfig setDelay(float a_seconds)
    {
        m_delay = a_seconds;
        return this;
    }

    public GoTweenConfig setEaseType(GoEaseType a_easeType)
    {
        m_easeType = a_easeType;
        return this;
    }

    /// <summary>
    /// How many times the tween runs, each time from its start values; -1 runs it until destroyed.
    /// </summary>
    public GoTweenConfig setIterations(int a_iterations)
    {
        m_iterations = a_iterations;
        return this;
    }
}
