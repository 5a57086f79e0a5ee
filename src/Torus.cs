/*
 * Evaluates a (P, Q) torus-knot curve and places points around it. CalculateTorus finds the curve
 * point and its tangent at a parameter, builds a frame around the tangent and moves outward to one
 * of m_sections evenly spaced slots, twisted over time. PulseSpeed and PulseSize run coroutines
 * that animate m_speedOffset and m_scaleOffset. The scale offset feeds every curve evaluation
 * here, the editor gizmo included.
 */
using UnityEngine;
using System.Collections;

public partial class Torus : MonoBehaviour
{
    [SerializeField]
    Vector3 m_offset = Vector3.zero;

    // torus type
    [SerializeField]
    int m_torusP = 5;
    [SerializeField]
    int m_torusQ = 2;

    // torus settings
    [SerializeField]
    float m_scale = 5.0f;
    [SerializeField]
    int m_sections = 5;
    [SerializeField]
    float m_radius = 150.0f;
    [SerializeField]
    float m_twist = 2.0f;
    [SerializeField]
    float m_speed = 0.1f;

    // pulse scale
    [SerializeField]
    float m_pulseScale = 0.0f;
    [SerializeField]
    float m_pulseScaleDuration = 2.0f;
    [SerializeField]
    AnimationCurve m_pulseScaleCurve = AnimationCurve.Linear(0f, 0f, 1f, 0f);

    // this pulse speed
    [SerializeField]
    float m_pulseSpeed = 0.0f;
    [SerializeField]
    float m_pulseSpeedDuration = 2.0f;
    [SerializeField]
    AnimationCurve m_pulseSpeedCurve = AnimationCurve.Linear(0f, 0f, 1f, 0f);

    [SerializeField]
    int m_debugDrawPoints = 200;

    [SerializeField]
    Vector3 m_positionScale = Vector3.one;

    public float Speed { get { return m_speed; } }
    public int Sections { get { return m_sections; } }
    public float SpeedOffset { get { return m_speedOffset; } }


    public void CalculateTorus(float a_time, int a_segment, out Vector3 a_position, out Quaternion a_rotation, float a_radius = 1f)
    {
        Vector3 point, tangent;
        CalculateTorus(a_time, m_torusP, m_torusQ, m_scale + m_scaleOffset, out point, out tangent);

        // get third rotation axis
        Vector3 norm = Vector3.Cross(point, tangent);
        // bitan is perpendicular to the tangent and lies in the plane of point and tangent. It is
        // the up hint that lets LookRotation face forward along the tangent.
        Vector3 bitan = Vector3.Cross(tangent, norm).normalized;

        // calculate current section square rotation
        float sectionAngle = a_segment * (360f / m_sections);
        float twistedSectionAngle = sectionAngle + a_time * m_twist;
        Quaternion sectionRotation = Quaternion.AngleAxis(twistedSectionAngle, tangent) * Quaternion.LookRotation(tangent, bitan);

        // The point moves outward along the rotated up axis by m_radius times a_radius.
        // m_positionScale is applied afterwards, so it also scales m_offset.
        a_position = point + m_offset + sectionRotation * Vector3.up * m_radius * a_radius;
        a_position.Scale(m_positionScale);
        a_rotation = sectionRotation;
    }

    /// <summary>
    /// The point of the (a_P, a_Q) knot at parameter a_time and its direction of travel there.
    /// </summary>
    static void CalculateTorus(float a_time, float a_P, float a_Q, float a_scale, out Vector3 a_point, out Vector3 a_tangent)
    {
        a_point = CalculateTorusPoint(a_time, a_P, a_Q, a_scale);
        a_tangent = CalculateTorusTangent(a_time, a_P, a_Q, a_scale);
    }

    static Vector3 CalculateTorusPoint(float a_time, float a_P, float a_Q, float a_scale)
    {
        // The local m_radius hides the field. It swings between 0.5 and 1.5 times a_scale as sin(P
        // t) runs from -1 to 1. At t = 0 with scale 5 the point is (5, 5, 0).
        float m_radius = 0.5f * (2.0f + Mathf.Sin(a_P * a_time)) * a_scale;
        float x = m_radius * Mathf.Cos(a_Q * a_time);
        float y = m_radius * Mathf.Cos(a_P * a_time);
        float z = m_radius * Mathf.Sin(a_Q * a_time);
        return new Vector3(x, y, z);
    }

    /// <summary>
    /// This is the exact derivative of CalculateTorusPoint with respect to a_time, and it is not
    /// normalised.
    /// </summary>
    static Vector3 CalculateTorusTangent(float a_time, float a_P, float a_Q, float a_scale)
    {
        float P = a_P;
        float r = a_scale;
        float t = a_time;
        float Q = a_Q;
        float x = 0.5f * P * r * Mathf.Cos(P * t) * Mathf.Cos(Q * t) - 0.5f * Q * r * (Mathf.Sin(P * t) + 2.0f) * Mathf.Sin(Q * t);
        float y = P * r * (0.5f * Mathf.Cos(P * t) * Mathf.Cos(P * t) - 0.5f * Mathf.Sin(P * t) * (Mathf.Sin(P * t) + 2.0f));
        float z = 0.5f * Q * r * (Mathf.Sin(P * t) + 2.0f) * Mathf.Cos(Q * t) + 0.5f * P * r * Mathf.Cos(P * t) * Mathf.Sin(Q * t);
        return new Vector3(x, y, z);
    }

    public void PulseSpeed()
    {
        StartCoroutine(DoPulseSpeed());
    }

    public void PulseSize()
    {
        StartCoroutine(DoPulseSize());
    }

    float m_scaleOffset;
    float m_speedOffset;

    IEnumerator DoPulseSpeed()
    {
        // Each run starts from the current offset, so a pulse begun while another runs builds on
        // that run's partial value.
        float startSpeed = m_speedOffset;
        float startTime = Time.time;
        float fraction = 0;
        while (Time.time - startTime < m_pulseSpeedDuration)
        {
            // The elapsed fraction of the duration, from 0 to 1, is reshaped by the curve. The
            // default flat curve leaves the offset unchanged.
            fraction = (Time.time - startTime) / m_pulseSpeedDuration;
            fraction = m_pulseSpeedCurve.Evaluate(fraction);
            m_speedOffset = startSpeed + m_pulseSpeed * fraction;
            yield return null;
        }

        // This settles on the curve's end value, because the loop exits before reaching fraction
        // 1. A zero duration jumps straight here.
        m_speedOffset = startSpeed + m_pulseSpeed * m_pulseSpeedCurve.Evaluate(1f);
    }

    IEnumerator DoPulseSize()
    {
        float startScale = m_scaleOffset;
        float startTime = Time.time;
        float fraction = 0;
        while (Time.time - startTime < m_pulseScaleDuration)
        {
            fraction = (Time.time - startTime) / m_pulseScaleDuration;
            fraction = m_pulseScaleCurve.Evaluate(fraction);
            m_scaleOffset = startScale + m_pulseScale * fraction;
            yield return null;
        }

        m_scaleOffset = startScale + m_pulseScale * m_pulseScaleCurve.Evaluate(1f);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.matrix = this.transform.localToWorldMatrix;
        float step = 2f * Mathf.PI / m_debugDrawPoints;

        for (int i = 0; i < m_debugDrawPoints; i++)
        {
            // At i = 0, a0 is -step, so the first segment joins the end of the curve back to its
            // start, which works because the curve repeats every 2π for integer P and Q. The gizmo
            // draws the centreline only, without the section radius or m_positionScale.
            float a0 = (i - 1) * step;
            float a1 = i * step;

            Vector3 start = CalculateTorusPoint(a0, m_torusP, m_torusQ, m_scale + m_scaleOffset) + m_offset;
            Vector3 end = CalculateTorusPoint(a1, m_torusP, m_torusQ, m_scale + m_scaleOffset) + m_offset;

            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(start, end);
        }
    }
}
