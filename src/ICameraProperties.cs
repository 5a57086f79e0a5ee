using UnityEngine;

/// <summary>
/// A camera view that cameras blend to and from: a pose, a distance range, a listener distance,
/// a field of view and the eases to blend in with.
/// </summary>
public interface ICameraProperties
{
    Vector3 Position { get; }
    Quaternion Rotation { get; }
    Vector2 Distance { get; }
    float ListenerDistance { get; }
    float FOV { get; }
    GoEaseType PositionEaseType { get; }
    GoEaseType RotationEaseType { get; }
    GoEaseType FOVEaseType { get; }
    float EaseDuration { get; }

    /// <summary>
    /// Brings the view up to date before a blend to it starts.
    /// </summary>
    void Refresh();
}
