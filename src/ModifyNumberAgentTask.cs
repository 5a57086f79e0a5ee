/*
 * Base for tasks that change a number held by an agent component of type T. It declares the
 * Operation and Rounding choices those tasks offer.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;



public abstract class ModifyNumberAgentTask<T> : ModifyValueTypeAgentTask<T> where T : Component
{
    /// <summary>
    /// Set ignores the current value. AddRatio and SubtractRatio add or subtract value times
    /// modifier.
    /// </summary>
    public enum Operation
    {
        Set,
        Multiply,
        Add,
        Subtract,
        Min,
        Max,
        AddRatio,
        SubtractRatio
    }

    /// <summary>
    /// Applied after the operation; None keeps the raw result.
    /// </summary>
    public enum Rounding
    {
        None,
        Floor,
        Ceiling,
        Round
    }
}
