/*
 * Holds a camera pose interpolated over time from one ICameraProperties source to another, so that
 * a blend can itself serve as an ICameraProperties. A caller runs one Do overload as a coroutine
 * and reads the properties each frame. The overloads that take GoEaseType resolve easing functions
 * through GoTweenUtils and forward to the Func-based versions. The ease type and duration
 * properties keep their defaults, because Do never changes them.
 */
using UnityEngine;

using System;
using System.Collections;

public class CameraBlend : ICameraProperties
{
    private Vector3 m_position;
    private Quaternion m_rotation;
    private Vector2 m_distance;
    private float m_listenerDistance;
    private float m_fov;

    private GoEaseType m_positionEaseType = GoEaseType.SineInOut;
    private GoEaseType m_rotationEaseType = GoEaseType.SineInOut;
    private GoEaseType m_fovEaseType = GoEaseType.SineInOut;
    private float m_easeDuration = 1f;

    /// <summary>
    /// The from values are captured when the iterator first advances, not when Do is called. The to
    /// values are read every frame, so a moving target is followed. Elapsed time comes from
    /// Game.RealTime. If a_time is zero or less, the loop never runs and the blend stays at the
    /// from values.
    /// </summary>
    public IEnumerator Do(ICameraProperties a_from, ICameraProperties a_to, float a_time, Func<float, float, float, float, float> a_easeFunc)
    {
        Vector3 fromPosition = m_position = a_from.Position;
        Quaternion fromRotation = m_rotation = a_from.Rotation;
        Vector2 fromDistance = m_distance = a_from.Distance;
        float fromListenerDistance = m_listenerDistance = a_from.ListenerDistance;
        float fromFov = m_fov = a_from.FOV;

        float start = Game.RealTime;

        while ((Game.RealTime - start) < a_time)
        {
            // Yields before computing, so on the frame the blend starts the properties still hold
            // the from values.
            yield return null;

            // Clamped so the last pass evaluates at exactly a_time, where standard ease functions
            // return 1 and the blend lands on a_to.
            float currentTime = Mathf.Min(Game.RealTime - start, a_time);
            // The arguments are elapsed time, start 0, change 1 and duration, so t runs from 0 to
            // 1. With linear easing, 0.25 s into a 1 s blend gives 0.25.
            float t = a_easeFunc(currentTime, 0f, 1f, a_time);

            m_position = Vector3.Lerp(fromPosition, a_to.Position, t);
            m_rotation = Quaternion.Slerp(fromRotation, a_to.Rotation, t);
            // A single weight drives every property in this overload.
            m_distance = Vector2.Lerp(fromDistance, a_to.Distance, t);
            m_listenerDistance = Mathf.Lerp(fromListenerDistance, a_to.ListenerDistance, t);
            m_fov = Mathf.Lerp(fromFov, a_to.FOV, t);
        }
    }

    public IEnumerator Do(ICameraProperties a_from, ICameraProperties a_to, float a_time, GoEaseType a_positionEaseType)
    {
        return Do(a_from, a_to, a_time, GoTweenUtils.easeFunctionForType(a_positionEaseType));
    }

    /// <summary>
    /// Same timing as the single-ease version, but position, rotation and field of view each use
    /// their own easing.
    /// </summary>
    public IEnumerator Do(ICameraProperties a_from, ICameraProperties a_to, float a_time, Func<float, float, float, float, float> a_positionEaseFunc, Func<float, float, float, float, float> a_rotationEaseFunc, Func<float, float, float, float, float> a_fovEaseFunc)
    {
        Vector3 fromPosition = m_position = a_from.Position;
        Quaternion fromRotation = m_rotation = a_from.Rotation;
        Vector2 fromDistance = m_distance = a_from.Distance;
        float fromListenerDistance = m_listenerDistance = a_from.ListenerDistance;
        float fromFov = m_fov = a_from.FOV;

        float start = Game.RealTime;

        while ((Game.RealTime - start) < a_time)
        {
            yield return null;

            float currentTime = Mathf.Min(Game.RealTime - start, a_time);
            float positionT = a_positionEaseFunc(currentTime, 0f, 1f, a_time);
            float rotationT = a_rotationEaseFunc(currentTime, 0f, 1f, a_time);
            float fovT = a_fovEaseFunc(currentTime, 0f, 1f, a_time);

            m_position = Vector3.Lerp(fromPosition, a_to.Position, positionT);
            m_rotation = Quaternion.Slerp(fromRotation, a_to.Rotation, rotationT);
            // Distance and listener distance share the position weight.
            m_distance = Vector2.Lerp(fromDistance, a_to.Distance, positionT);
            m_listenerDistance = Mathf.Lerp(fromListenerDistance, a_to.ListenerDistance, positionT);
            m_fov = Mathf.Lerp(fromFov, a_to.FOV, fovT);
        }
    }

    public IEnumerator Do(ICameraProperties a_from, ICameraProperties a_to, float a_time, GoEaseType a_positionEaseType, GoEaseType a_rotationEaseType, GoEaseType a_fovEaseType)
    {
        Func<float, float, float, float, float> positionEaseFunc = GoTweenUtils.easeFunctionForType(a_positionEaseType);
        Func<float, float, float, float, float> rotationEaseFunc = GoTweenUtils.easeFunctionForType(a_rotationEaseType);
        Func<float, float, float, float, float> fovEaseFunc = GoTweenUtils.easeFunctionForType(a_fovEaseType);

        return Do(a_from, a_to, a_time, positionEaseFunc, rotationEaseFunc, fovEaseFunc);
    }

#region CameraProperties
    public Vector3 Position
    {
        get
        {
            return m_position;
        }
    }

    public Quaternion Rotation
    {
        get
        {
            return m_rotation;
        }
    }

    public Vector2 Distance
    {
        get
        {
            return m_distance;
        }
    }

    public float ListenerDistance
    {
        get
        {
            return m_listenerDistance;
        }
    }

    public float FOV
    {
        get
        {
            return m_fov;
        }
    }

    public void Refresh()
    {
    }

    public GoEaseType PositionEaseType
    {
        get
        {
            return m_positionEaseType;
        }
    }

    public GoEaseType RotationEaseType
    {
        get
        {
            return m_rotationEaseType;
        }
    }

    public GoEaseType FOVEaseType
    {
        get
        {
            return m_fovEaseType;
        }
    }

    public float EaseDuration
    {
        get
        {
            return m_easeDuration;
        }
    }
#endregion
}
