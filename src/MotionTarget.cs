using UnityEngine;

/// <summary>
/// Where a MotionController moves a transform to: the pose to reach (world position and rotation,
/// local scale), how long the move takes and how long it waits before starting.
/// </summary>
public class MotionTarget
{
	public Transform Transform;
	public Vector3 ToPosition;
	public Quaternion ToRotation = Quaternion.identity;
	public Vector3 ToScale = Vector3.one;
	public float Duration;
	public float Delay;
	public FlightPath FlightPath;
}
