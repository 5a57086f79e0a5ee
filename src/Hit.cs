using UnityEngine;

/// <summary>
/// A hit that landed on a controller: the effect that struck, the direction the blow travelled
/// and where it came from.
/// </summary>
public struct Hit
{
	public CombatEffectHit Effect;
	public Vector3 Direction;
	public Vector3 Position;
}
