/*
 * Sets every listed collider's enabled state to m_enabled and ends the phase in the same frame.
 */
using System.Collections;
using UnityEngine;

public class TrapPhaseCollider : TrapPhase
{
	[SerializeField] private Collider[] m_colliders;
	[SerializeField] private bool m_enabled;

	protected override IEnumerator Process()
	{
		foreach (Collider collider in m_colliders)
		{
			collider.enabled = m_enabled;
		}
		yield break;
	}
}
