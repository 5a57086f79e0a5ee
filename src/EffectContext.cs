using UnityEngine;

/// <summary>
/// Where a triggered effect plays, when not on its model's nodes: a position, a rotation, or
/// both, and the transform they were taken from.
/// </summary>
public struct EffectContext
{
	public Vector3? Position;
	public Quaternion? Rotation;
	public Transform Transform;
}
