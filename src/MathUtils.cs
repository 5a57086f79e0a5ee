using System;
using UnityEngine;

/// <summary>
/// Angle helpers.
/// </summary>
public static class MathUtils
{
    /// <summary>
    /// The angle in degrees between two directions of unit length, from their dot product,
    /// without normalising them again.
    /// </summary>
    public static float QuickAngle(Vector3 a_from, Vector3 a_to)
    {
        float dot = Mathf.Clamp(Vector3.Dot(a_from, a_to), -1f, 1f);
        return (float)Math.Acos(dot) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// a_degrees brought into -180 up to 180, e.g. 270 gives -90.
    /// </summary>
    public static float WrapDegrees(float a_degrees)
    {
        float wrapped = (a_degrees + 180f) % 360f;
        if (wrapped < 0f)
        {
            wrapped += 360f;
        }
        return wrapped - 180f;
    }
}
