using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A springy bone chain on an attachment (hair, cloth, straps). It keeps the colliders it may
/// touch; the customisation model hands it those of its dynamic-bone layer.
/// </summary>
public class DynamicBone : MonoBehaviour
{
	public List<DynamicBoneCollider> m_Colliders = new List<DynamicBoneCollider>();
}
