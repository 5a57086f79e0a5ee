using UnityEngine;

/// <summary>
/// A collider that dynamic bone chains may touch. Only chains of the same dynamic-bone layer are
/// given it.
/// </summary>
public class DynamicBoneCollider : MonoBehaviour
{
	public int m_layer;
}
