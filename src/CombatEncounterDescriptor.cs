using UnityEngine;

/// <summary>
/// Holds the data of the next fight and makes the fight from it. A level run on its own carries
/// one in its scene with the data set by hand; otherwise Create makes one and the combat task
/// fills in the data.
/// </summary>
public class CombatEncounterDescriptor : MonoBehaviour
{
	[SerializeField] private CombatEncounter.Data m_combatEncounterData = new CombatEncounter.Data();

	private static CombatEncounterDescriptor m_instance;

	public static CombatEncounterDescriptor Instance { get { return m_instance; } }

	public CombatEncounter.Data CombatEncounterData
	{
		get { return m_combatEncounterData; }
		set { m_combatEncounterData = value; }
	}

	public static void Create()
	{
		if (m_instance == null)
		{
			new GameObject("Combat Encounter Descriptor").AddComponent<CombatEncounterDescriptor>();
		}
	}

	private void Awake()
	{
		m_instance = this;
	}

	private void OnDestroy()
	{
		if (m_instance == this)
		{
			m_instance = null;
		}
	}

	/// <summary>
	/// Makes the fight from the data; the callback, when given, runs once it is made.
	/// </summary>
	public CombatEncounter InstantiateCombatEncounter(System.Action a_callback)
	{
		CombatEncounter encounter = new GameObject("Combat Encounter").AddComponent<CombatEncounter>();
		encounter.Init(m_combatEncounterData);

		if (a_callback != null)
		{
			a_callback();
		}

		return encounter;
	}
}
