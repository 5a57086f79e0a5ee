using UnityEngine;

/// <summary>
/// A thief. One chosen to carry stolen equipment shows it (its equipment model); a thief that
/// stays alive long enough escapes and leaves the fight.
/// </summary>
public class ThiefController : MonoBehaviour
{
	public delegate void EscapeDelegate(ThiefController a_controller);

	[SerializeField] private Model m_equipmentModelPrefab;
	[SerializeField] private float m_escapeTime = 20.0f;

	// Serialized so that the choice made on the prefab carries over to the instance spawned from it.
	[SerializeField, HideInInspector] private bool m_carriesEquipment;
	private float m_escapeAt;
	private bool m_escaped;

	public EscapeDelegate OnEscape { get; set; }

	/// <summary>
	/// The model of a thief carrying stolen equipment.
	/// </summary>
	public Model EquipmentModelPrefab { get { return m_equipmentModelPrefab; } }

	/// <summary>
	/// Chooses, on the prefab before spawning, whether the thief spawned from it carries the
	/// stolen equipment.
	/// </summary>
	public void SelectModelPrefab(bool a_carriesEquipment)
	{
		m_carriesEquipment = a_carriesEquipment;
	}

	/// <summary>
	/// Readies a spawned thief: its escape clock starts, and a carrier takes the equipment model
	/// and the stolen equipment.
	/// </summary>
	public void Init()
	{
		m_escaped = false;
		m_escapeAt = Time.time + m_escapeTime;

		if (m_carriesEquipment)
		{
			Controller controller = GetComponent<Controller>();
			if (controller != null && m_equipmentModelPrefab != null)
			{
				controller.ReplaceModel(m_equipmentModelPrefab);
			}

			CombatObjectiveThief objective = CombatEncounter.Instance != null ? CombatEncounter.Instance.GetObjective<CombatObjectiveThief>() : null;
			if (objective != null)
			{
				objective.AssignStolenEquipment(this);
			}
		}
	}

	private void Update()
	{
		if (m_escaped || Time.time < m_escapeAt)
		{
			return;
		}

		Destroyable destroyable = GetComponent<Destroyable>();
		if (destroyable != null && destroyable.IsDead)
		{
			return;
		}

		m_escaped = true;
		if (OnEscape != null)
		{
			OnEscape(this);
		}
		gameObject.SetActive(false);
	}
}
