using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An object whose surfaces play effects when struck: it keeps the collision effects of its parts
/// (so effects of a group can hold each other back) and plays an effect, at a point when given.
/// </summary>
public interface ISurfaceEffects
{
	List<CollisionSurfaceEffect> CollisionSurfaceEffects { get; }

	void Trigger(string a_effect, Vector3? a_position);
}
