using UnityEngine;

/// <summary>
/// On the scene object of a ragdoll: the bodies that a push acts on, e.g. the ones the camera
/// follows when the last enemy falls.
/// </summary>
public class RagdollDefinition : MonoBehaviour
{
	[SerializeField] private Transform[] m_impulseBodies = new Transform[0];

	public Transform[] ImpulseBodies { get { return m_impulseBodies; } }
}
