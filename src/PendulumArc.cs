using UnityEngine;

/// <summary>
/// One zone of a pendulum: an arc the beam can rest on, worth a chance type. Its renderer shows
/// the material of its chance type, and a highlight marks it while the beam is on it or beside it.
/// </summary>
public class PendulumArc : MonoBehaviour
{
	[SerializeField]
	private ChanceType m_chanceType = ChanceType.Failure;

	[SerializeField]
	private MeshRenderer m_renderer;

	[SerializeField]
	private GameObject m_highlight;

	private Collider m_collider;
	private Material m_failureMaterial;
	private Material m_hugeSuccessMaterial;
	private Material m_successMaterial;
	private Material m_hugeFailureMaterial;

	public ChanceType ChanceType
	{
		get { return m_chanceType; }
		set
		{
			m_chanceType = value;
			ApplyMaterial();
		}
	}

	/// <summary>
	/// What the pendulum's beam is cast against.
	/// </summary>
	public Collider Collider { get { return m_collider; } }

	void Awake()
	{
		m_collider = GetComponent<Collider>();
		if (m_renderer != null)
		{
			m_failureMaterial = m_renderer.sharedMaterial;
		}
		SetHighlight(false);
	}

	public void SetHighlight(bool a_highlight)
	{
		if (m_highlight != null)
		{
			m_highlight.SetActive(a_highlight);
		}
	}

	/// <summary>
	/// The materials for the huge success, success and huge failure zones (a failure zone keeps
	/// its own); the one for this zone's chance type is shown.
	/// </summary>
	public void SetMaterials(Material a_hugeSuccess, Material a_success, Material a_hugeFailure)
	{
		m_hugeSuccessMaterial = a_hugeSuccess;
		m_successMaterial = a_success;
		m_hugeFailureMaterial = a_hugeFailure;
		ApplyMaterial();
	}

	void ApplyMaterial()
	{
		if (m_renderer == null)
		{
			return;
		}

		Material material;
		switch (m_chanceType)
		{
			case ChanceType.HugeSuccess:
				material = m_hugeSuccessMaterial;
				break;
			case ChanceType.Success:
				material = m_successMaterial;
				break;
			case ChanceType.HugeFailure:
				material = m_hugeFailureMaterial;
				break;
			default:
				material = m_failureMaterial;
				break;
		}

		if (material != null)
		{
			m_renderer.sharedMaterial = material;
		}
	}
}
