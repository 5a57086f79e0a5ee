using UnityEngine;

/// <summary>
/// A physical part hung on a model (a cape, a chain, a weapon) that goes limp with the ragdoll:
/// it takes its rigidbody and colliders live, moved under the ragdoll when one is given, and is
/// put back in place, held still, on reanimation.
/// </summary>
public class RagdollLink : MonoBehaviour
{
	private Transform m_parent;
	private Vector3 m_localPosition;
	private Quaternion m_localRotation;

	private void Awake()
	{
		m_parent = transform.parent;
		m_localPosition = transform.localPosition;
		m_localRotation = transform.localRotation;
	}

	public void SwitchToRagdoll(Transform a_ragdollParent)
	{
		transform.SetParent(a_ragdollParent, true);
		SetPhysical(true);
	}

	public void CompleteReanimate()
	{
		SetPhysical(false);
		transform.SetParent(m_parent, false);
		transform.localPosition = m_localPosition;
		transform.localRotation = m_localRotation;
	}

	private void SetPhysical(bool a_physical)
	{
		Rigidbody body = GetComponent<Rigidbody>();
		if (body != null)
		{
			body.isKinematic = !a_physical;
		}

		foreach (Collider collider in GetComponents<Collider>())
		{
			collider.enabled = a_physical;
		}
	}
}
