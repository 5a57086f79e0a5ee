using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Helpers for placing things in the level.
/// </summary>
public static class PhysicsUtils
{
	private const float k_navMeshSearchDistance = 10.0f;

	/// <summary>
	/// Puts the transform at the height of the nav mesh below or above it, when there is nav mesh
	/// near enough.
	/// </summary>
	public static void ClampTransformYToNavMesh(Transform a_transform)
	{
		NavMeshHit hit;
		if (NavMesh.SamplePosition(a_transform.position, out hit, k_navMeshSearchDistance, NavMesh.AllAreas))
		{
			Vector3 position = a_transform.position;
			position.y = hit.position.y;
			a_transform.position = position;
		}
	}
}
