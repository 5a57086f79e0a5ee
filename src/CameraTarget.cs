using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Something the player camera keeps in frame while it is enabled: a sphere of a radius around
/// this object. When any primary target is enabled, the camera frames only those.
/// </summary>
public class CameraTarget : MonoBehaviour
{
    private static readonly List<CameraTarget> s_targets = new List<CameraTarget>();

    [SerializeField] private bool m_isPrimaryTarget;
    [SerializeField] private float m_radius = 1f;

    public bool IsPrimaryTarget
    {
        get { return m_isPrimaryTarget; }
        set { m_isPrimaryTarget = value; }
    }

    public float Radius
    {
        get { return m_radius; }
        set { m_radius = value; }
    }

    /// <summary>
    /// The targets enabled now.
    /// </summary>
    public static List<CameraTarget> Targets
    {
        get { return s_targets; }
    }

    private void OnEnable()
    {
        s_targets.Add(this);
    }

    private void OnDisable()
    {
        s_targets.Remove(this);
    }
}
