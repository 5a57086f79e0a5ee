using System.Collections;
using UnityEngine;

/// <summary>
/// The ragdoll of a model. Switched on, the model's animator lets go and its bodies fall, pushed
/// by the killing blow; a scene parent (with its RagdollDefinition) is made where the body lies.
/// Reanimating blends the bodies back to the pose they had when they fell, then the animator
/// takes over again.
/// </summary>
public class Ragdoll : MonoBehaviour
{
	/// <summary>
	/// One body of the ragdoll; a labelled body plays its own reanimate effects on its model.
	/// </summary>
	[System.Serializable]
	public class RagdollBody
	{
		public Rigidbody Body;
		public string EffectLabel;
		public Model Model;
	}

	[SerializeField] private RagdollBody[] m_ragdollBodies = new RagdollBody[0];
	[SerializeField] private Transform m_sceneParentPrefab;
	[SerializeField] private float m_reanimateDuration = 1.5f;

	private bool m_isActive;
	private Transform m_sceneParent;
	private Vector3[] m_restPositions = new Vector3[0];
	private Quaternion[] m_restRotations = new Quaternion[0];
	private Vector3[] m_fallenPositions = new Vector3[0];
	private Quaternion[] m_fallenRotations = new Quaternion[0];

	public bool IsActive { get { return m_isActive; } }

	public RagdollBody[] RagdollBodies { get { return m_ragdollBodies; } }

	/// <summary>
	/// The object made in the scene where the ragdoll lies; null while it is not active.
	/// </summary>
	public Transform SceneParent { get { return m_sceneParent; } }

	/// <summary>
	/// The bodies fall, with a_impulse shared among them and applied at the point of each nearest
	/// a_position; with a_impulseAway each is pushed away from a_position instead of along
	/// a_impulse.
	/// </summary>
	public void SwitchToRagdoll(Vector3 a_position, Vector3 a_impulse, bool a_impulseAway)
	{
		int count = m_ragdollBodies.Length;
		m_restPositions = new Vector3[count];
		m_restRotations = new Quaternion[count];
		for (int i = 0; i < count; i++)
		{
			Transform body = m_ragdollBodies[i].Body.transform;
			m_restPositions[i] = body.localPosition;
			m_restRotations[i] = body.localRotation;
		}

		SetAnimatorEnabled(false);
		m_isActive = true;

		if (m_sceneParentPrefab != null && m_sceneParent == null)
		{
			m_sceneParent = Instantiate(m_sceneParentPrefab, transform.position, transform.rotation);
		}

		Vector3 share = count > 0 ? a_impulse / count : Vector3.zero;
		for (int i = 0; i < count; i++)
		{
			Rigidbody body = m_ragdollBodies[i].Body;
			body.isKinematic = false;
			body.interpolation = RigidbodyInterpolation.Interpolate;

			Vector3 impulse = a_impulseAway ? (body.transform.position - a_position).normalized * share.magnitude : share;
			body.AddForceAtPosition(impulse, body.ClosestPointOnBounds(a_position), ForceMode.Impulse);
		}
	}

	/// <summary>
	/// Runs the whole reanimation over its duration, then calls back.
	/// </summary>
	public void ReanimateFromRagdoll(System.Action a_callback)
	{
		StartCoroutine(Reanimate(a_callback));
	}

	/// <summary>
	/// Holds the bodies where they lie, ready to be blended back.
	/// </summary>
	public void BeginReanimate()
	{
		int count = m_ragdollBodies.Length;
		m_fallenPositions = new Vector3[count];
		m_fallenRotations = new Quaternion[count];
		for (int i = 0; i < count; i++)
		{
			Rigidbody body = m_ragdollBodies[i].Body;
			body.isKinematic = true;
			m_fallenPositions[i] = body.transform.localPosition;
			m_fallenRotations[i] = body.transform.localRotation;
		}
	}

	/// <summary>
	/// Blends the bodies from where they lay (0) to the pose they fell from (1).
	/// </summary>
	public void ProcessReanimate(float a_progress)
	{
		float progress = Mathf.Clamp01(a_progress);
		for (int i = 0; i < m_ragdollBodies.Length && i < m_fallenPositions.Length && i < m_restPositions.Length; i++)
		{
			Transform body = m_ragdollBodies[i].Body.transform;
			body.localPosition = Vector3.Lerp(m_fallenPositions[i], m_restPositions[i], progress);
			body.localRotation = Quaternion.Slerp(m_fallenRotations[i], m_restRotations[i], progress);
		}
	}

	/// <summary>
	/// The bodies are back in pose and the animator drives them again.
	/// </summary>
	public void CompleteReanimate()
	{
		ProcessReanimate(1.0f);
		m_isActive = false;
		SetAnimatorEnabled(true);

		if (m_sceneParent != null)
		{
			Destroy(m_sceneParent.gameObject);
			m_sceneParent = null;
		}
	}

	/// <summary>
	/// The bodies fall again where they are.
	/// </summary>
	public void CancelReanimate()
	{
		for (int i = 0; i < m_ragdollBodies.Length; i++)
		{
			m_ragdollBodies[i].Body.isKinematic = false;
		}
	}

	private IEnumerator Reanimate(System.Action a_callback)
	{
		BeginReanimate();

		float startTime = Time.time;
		while (Time.time - startTime < m_reanimateDuration)
		{
			ProcessReanimate((Time.time - startTime) / m_reanimateDuration);
			yield return null;
		}

		CompleteReanimate();

		if (a_callback != null)
		{
			a_callback();
		}
	}

	private void SetAnimatorEnabled(bool a_enabled)
	{
		Model model = GetComponentInParent<Model>();
		Animator animator = model != null ? model.Animator : GetComponentInParent<Animator>();
		if (animator != null)
		{
			animator.enabled = a_enabled;
		}
	}
}
