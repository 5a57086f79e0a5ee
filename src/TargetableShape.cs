using UnityEngine;

/// <summary>
/// Put on a collider that belongs to a targetable elsewhere (a limb, a big body part), so hits on
/// the collider find the targetable (see TargetUtils.GetTargetable).
/// </summary>
public class TargetableShape : MonoBehaviour
{
	public Targetable targetable;
}
