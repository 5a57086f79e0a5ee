/*
 * Int version of the stat-modification step. The base task passes in the agent's current Diff and
 * stores the result back as the new Diff. The arithmetic runs in float with a float modifier, and
 * Round turns the result back into an int before the optional bounds.
 */
using System;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// This is used to modify card properties
/// </summary>
[Category("Player Stats")]
[Name("Set Modifications (Int)")]
public class SetPlayerIntStatModification : SetPlayerStatModification<int>
{
    [SerializeField]
    [HideInInspector]
    public BBParameter<bool> m_useMin = new BBParameter<bool>();

    [SerializeField]
    [HideInInspector]
    public BBParameter<int> m_min = new BBParameter<int>();

    [SerializeField]
    [HideInInspector]
    public BBParameter<bool> m_useMax = new BBParameter<bool>();

    [SerializeField]
    [HideInInspector]
    public BBParameter<int> m_max = new BBParameter<int>();

    /// <summary>
    /// Performs the operation
    /// </summary>
    /// <param name="a_value">value</param>
    /// <returns>new value</returns>
    protected override int DoOperation(int a_value)
    {
        // The value is widened to float so that ratios and fractional modifiers keep their
        // fractions until rounding. Example: 7 with Multiply 1.5 gives 10.5.
        var current = (float)a_value;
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

        var rounded = Round(current);
        if (m_useMin.value)
        {
            // Mathf.Min with m_min keeps the rounded result at or below m_min.
            rounded = Mathf.Min(rounded, m_min.value);
        }
        if (m_useMax.value)
        {
            // Mathf.Max with m_max keeps the result at or above m_max. It runs last, so it decides
            // the result if the two bounds overlap.
            rounded = Mathf.Max(rounded, m_max.value);
        }
        return rounded;
    }

    private int Round(float a_value)
    {
        switch (m_rounding)
        {
            case Rounding.None:
                // The cast truncates toward zero, so 10.5 becomes 10 and −2.7 becomes −2.
                return (int)a_value;
            case Rounding.Floor:
                return Mathf.FloorToInt(a_value);
            case Rounding.Ceiling:
                // With Ceiling, 10.5 becomes 11. With Floor, −2.7 becomes −3.
                return Mathf.CeilToInt(a_value);
            case Rounding.Round:
                // Mathf.RoundToInt sends halves to the even neighbour, so 10.5 becomes 10 and 11.5
                // becomes 12.
                return Mathf.RoundToInt(a_value);
            default:
                throw new NotSupportedException();
        }
    }
}
