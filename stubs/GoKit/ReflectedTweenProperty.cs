// Stand-in part of GoKit (tween library): the property behind GoTweenConfig's position,
// localPosition, scale, floatProp, vector2Prop and vector4Prop. It drives a public property or
// field of the target, found by name, of type float, Vector2, Vector3 or Vector4.
using System;
using System.Reflection;
using UnityEngine;

internal sealed class ReflectedTweenProperty : AbstractTweenProperty
{
    private readonly string m_memberName;
    private readonly Type m_valueType;
    private readonly float[] m_endValue;
    private object m_target;
    private PropertyInfo m_property;
    private FieldInfo m_field;
    private float[] m_startValue;
    private float[] m_diffValue;

    internal ReflectedTweenProperty(string a_memberName, object a_endValue, bool a_isRelative)
        : base(a_isRelative)
    {
        m_memberName = a_memberName;
        m_valueType = a_endValue.GetType();
        m_endValue = ToComponents(a_endValue);
    }

    public override bool validateTarget(object target)
    {
        PropertyInfo property;
        FieldInfo field;
        return FindMember(target, out property, out field);
    }

    public override void init(GoTween owner)
    {
        m_target = owner.target;
        FindMember(m_target, out m_property, out m_field);
        base.init(owner);
    }

    public override void prepareForUse()
    {
        m_startValue = ToComponents(GetValue());
        m_diffValue = new float[m_endValue.Length];
        for (int i = 0; i < m_endValue.Length; i++)
        {
            // A relative end value is an offset from the start.
            m_diffValue[i] = _isRelative ? m_endValue[i] : m_endValue[i] - m_startValue[i];
        }
    }

    public override void tick(float totalElapsedTime)
    {
        float easedTime = _easeFunction(totalElapsedTime, 0f, 1f, _ownerTween.duration);
        float[] value = new float[m_startValue.Length];
        for (int i = 0; i < value.Length; i++)
        {
            value[i] = m_startValue[i] + m_diffValue[i] * easedTime;
        }
        SetValue(FromComponents(value));
    }

    private bool FindMember(object a_target, out PropertyInfo a_property, out FieldInfo a_field)
    {
        a_property = null;
        a_field = null;
        if (a_target == null)
        {
            return false;
        }
        Type targetType = a_target.GetType();
        PropertyInfo property = targetType.GetProperty(m_memberName, BindingFlags.Public | BindingFlags.Instance);
        if (property != null && property.PropertyType == m_valueType && property.CanRead && property.CanWrite)
        {
            a_property = property;
            return true;
        }
        FieldInfo field = targetType.GetField(m_memberName, BindingFlags.Public | BindingFlags.Instance);
        if (field != null && field.FieldType == m_valueType)
        {
            a_field = field;
            return true;
        }
        return false;
    }

    private object GetValue()
    {
        return (m_property != null) ? m_property.GetValue(m_target, null) : m_field.GetValue(m_target);
    }

    private void SetValue(object a_value)
    {
        if (m_property != null)
        {
            m_property.SetValue(m_target, a_value, null);
        }
        else
        {
            m_field.SetValue(m_target, a_value);
        }
    }

    private static float[] ToComponents(object a_value)
    {
        if (a_value is Vector2)
        {
            Vector2 v = (Vector2)a_value;
            return new float[] { v.x, v.y };
        }
        if (a_value is Vector3)
        {
            Vector3 v = (Vector3)a_value;
            return new float[] { v.x, v.y, v.z };
        }
        if (a_value is Vector4)
        {
            Vector4 v = (Vector4)a_value;
            return new float[] { v.x, v.y, v.z, v.w };
        }
        return new float[] { (float)a_value };
    }

    private object FromComponents(float[] a_components)
    {
        if (m_valueType == typeof(Vector2))
        {
            return new Vector2(a_components[0], a_components[1]);
        }
        if (m_valueType == typeof(Vector3))
        {
            return new Vector3(a_components[0], a_components[1], a_components[2]);
        }
        if (m_valueType == typeof(Vector4))
        {
            return new Vector4(a_components[0], a_components[1], a_components[2], a_components[3]);
        }
        return a_components[0];
    }
}
