/*
 * Float version of the stat-modification step. The base task passes in the agent's current Diff
 * and stores the result back as the new Diff. The value is changed by one operation with a float
 * modifier, then optionally rounded, then passed through two optional bounds.
 */
using System;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// This is used to modify card properties
/// </summary>
[Category("Player Stats")]
[Name("Set Modifications (Float)")]
public class SetPlayerFloatStatModification : SetPlayerStatModification<float>
{
    [SerializeField]
    [HideInInspector]
    public BBParameter<bool> m_useMin = new BBParameter<bool>();

    [SerializeField]
    [HideInInspector]
    public BBParameter<float> m_min = new BBParameter<float>();

    [SerializeField]
    [HideInInspector]
    public BBParameter<bool> m_useMax = new BBParameter<bool>();

    [SerializeField]
    [HideInInspector]
    public BBParameter<float> m_max = new BBParameter<float>();

    /// <summary>
    /// Performs the operation
    /// </summary>
    /// <param name="a_value">value</param>
    /// <returns>new value</returns>
    protected override float DoOperation(float a_value)
    {
        var current = a_value;
        // Example: with a value of 10, AddRatio and a modifier of 0.5, the result is 10 + 10 × 0.5
        // = 15. With SubtractRatio and 0.25, it is 10 − 2.5 = 7.5.
        switch (m_operation)
        {
            case Operation.Set:
                current = m_modifier;
                break;
            case Operation.Multiply:
                current *= m_modifier;
                break;
            case Operation.Add:
                current += m_modifier;
                break;
            case Operation.Subtract:
                current -= m_modifier;
                break;
            case Operation.Min:
                current = Mathf.Min(current, m_modifier);
                break;
            case Operation.Max:
                current = Mathf.Max(current, m_modifier);
                break;
            case Operation.AddRatio:
                current += current * m_modifier;
                break;
            case Operation.SubtractRatio:
                current -= current * m_modifier;
                break;
            default:
                // Reached only for an Operation value that no case above handles.
                throw new NotSupportedException();
        }

        // Rounding runs before the bounds. With Floor, 7.5 becomes 7. A fractional m_min or m_max
        // can still leave an unrounded result.
        current = Round(current);
        if (m_useMin.value)
        {
            // Mathf.Min with m_min keeps the result at or below m_min.
            current = Mathf.Min(current, m_min.value);
        }
        if (m_useMax.value)
        {
            // Mathf.Max with m_max keeps the result at or above m_max. This runs after the m_min
            // step, so this step decides the result if the two overlap.
            current = Mathf.Max(current, m_max.value);
        }
        return current;
    }

    private float Round(float a_value)
    {
        switch (m_rounding)
        {
            case Rounding.None:
                // None returns the float unchanged.
                return a_value;
            case Rounding.Floor:
                return Mathf.Floor(a_value);
            case Rounding.Ceiling:
                return Mathf.Ceil(a_value);
            case Rounding.Round:
                return Mathf.Round(a_value);
            default:
                throw new NotSupportedException();
        }
    }
}
