using System;
using System.Collections.Generic;
using Fentera.Cameras;
using Fentera.EnvironmentalStates;
using UnityEngine;

/// <summary>
/// One fight. It makes the AI spawners of the fight at the level's spawn points and, once begun,
/// watches for its end: the fight is won when its objectives are met (all or any of them, as the
/// data requires; with no objectives, when every enemy spawner is done) or when its time runs out,
/// and lost when the player dies or forfeits.
/// </summary>
public class CombatEncounter : MonoBehaviour
{
	public delegate void CombatEncounterDelegate(CombatEncounter a_encounter);

	/// <summary>
	/// Whether all objectives must be met, or any one of them.
	/// </summary>
	public enum ObjectiveRequirementType
	{
		All,
		Any,
	}

	/// <summary>
	/// Everything a fight is made from: its spawners (set by hand for a level run on its own,
	/// otherwise from the spawner cards), objectives, timer and tutorial settings.
	/// </summary>
	[Serializable]
	public class Data
	{
		[SerializeField] private List<AISpawner> m_enemySpawners = new List<AISpawner>();
		[SerializeField] private List<AISpawner> m_friendlySpawners = new List<AISpawner>();

		public List<SpawnerCard> SpawnerCards = new List<SpawnerCard>();
		public List<CombatObjective> Objectives = new List<CombatObjective>();
		public ObjectiveRequirementType ObjectiveRequirement;

		/// <summary>
		/// The time limit in seconds; zero for none.
		/// </summary>
		public float Duration;

		public bool ShowTutorialHints;
		public UIDialogue TutorialUIDialoguePrefab;
		public bool SuppressCompanionVoice;
		public int CompanionVoiceIndex;
		public VariableString TimerText;
		public StringLibrary StringLibrary;

		/// <summary>
		/// The enemy spawner prefabs: those set by hand, then those of the enemy spawner cards.
		/// </summary>
		public List<AISpawner> EnemySpawners { get { return GetSpawners(TeamType.Enemy, m_enemySpawners); } }

		public List<AISpawner> FriendlySpawners { get { return GetSpawners(TeamType.Player, m_friendlySpawners); } }

		private List<AISpawner> GetSpawners(TeamType a_team, List<AISpawner> a_authored)
		{
			List<AISpawner> spawners = new List<AISpawner>(a_authored);
			foreach (SpawnerCard card in SpawnerCards)
			{
				if (card.Team == a_team && card.AISpawnerPrefab != null)
				{
					spawners.Add(card.AISpawnerPrefab);
				}
			}
			return spawners;
		}
	}

	/// <summary>
	/// Where a fight takes place.
	/// </summary>
	public class SceneData
	{
		public Scene Scene;
		public EnvironmentStateType EnvironmentStateType;
		public bool RandomEnvironmentStateType;
	}

	/// <summary>
	/// How a fight ended, and the object it ended on (the last to fall, or the player).
	/// </summary>
	public class CompleteContext
	{
		public GameObject FinalObject;
		public bool Success;

		/// <summary>
		/// Whether the final object is in the player camera's view.
		/// </summary>
		public bool IsInCameraFrustum
		{
			get
			{
				return FinalObject != null && PlayerCamera.Instance != null && PlayerCamera.Instance.IsWithinFrustum(new Bounds(FinalObject.transform.position, Vector3.zero));
			}
		}
	}

	/// <summary>
	/// The listeners of all fights. They outlive any one fight; Dispose drops them all.
	/// </summary>
	public class CombatEncounterEvents : IDisposable
	{
		private static CombatEncounterEvents s_instance;

		public CombatEncounterDelegate OnComplete;
		public CombatEncounterDelegate OnFailed;
		public CombatEncounterDelegate OnTransitionIn;
		public CombatEncounterDelegate OnTransitionInComplete;

		public static CombatEncounterEvents Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new CombatEncounterEvents();
				}
				return s_instance;
			}
		}

		public void Dispose()
		{
			OnComplete = null;
			OnFailed = null;
			OnTransitionIn = null;
			OnTransitionInComplete = null;
		}
	}

	private static CombatEncounter m_instance;

	private Data m_data = new Data();
	private readonly List<AISpawner> m_spawners = new List<AISpawner>();
	private readonly List<AI> m_aiWithHealthBars = new List<AI>();
	private GameObject m_lastFinalObject;
	private bool m_began;
	private float m_startTime;
	private float m_timeElapsed;
	private bool m_isComplete;
	private CompleteContext m_completeContext;

	public static CombatEncounter Instance { get { return m_instance; } }

	public static CombatEncounterDelegate OnComplete
	{
		get { return CombatEncounterEvents.Instance.OnComplete; }
		set { CombatEncounterEvents.Instance.OnComplete = value; }
	}

	public static CombatEncounterDelegate OnFailed
	{
		get { return CombatEncounterEvents.Instance.OnFailed; }
		set { CombatEncounterEvents.Instance.OnFailed = value; }
	}

	public static CombatEncounterDelegate OnTransitionIn
	{
		get { return CombatEncounterEvents.Instance.OnTransitionIn; }
		set { CombatEncounterEvents.Instance.OnTransitionIn = value; }
	}

	public static CombatEncounterDelegate OnTransitionInComplete
	{
		get { return CombatEncounterEvents.Instance.OnTransitionInComplete; }
		set { CombatEncounterEvents.Instance.OnTransitionInComplete = value; }
	}

	/// <summary>
	/// Whether the player's fight controls are live.
	/// </summary>
	public bool AllowInput { get; set; }

	/// <summary>
	/// The combatants that show a health bar in the HUD.
	/// </summary>
	public List<AI> AIWithHealthBars { get { return m_aiWithHealthBars; } }

	public bool IsComplete { get { return m_isComplete; } }

	/// <summary>
	/// How the fight ended; null until it has.
	/// </summary>
	public CompleteContext EncounterCompleteContext { get { return m_completeContext; } }

	/// <summary>
	/// Seconds since Begin, frozen once the fight has ended.
	/// </summary>
	public float TimeElapsed { get { return m_timeElapsed; } }

	public bool SuppressCompanionVoice { get { return m_data.SuppressCompanionVoice; } }

	public int CompanionVoiceIndex { get { return m_data.CompanionVoiceIndex; } }

	internal List<AISpawner> Spawners { get { return m_spawners; } }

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

	public void Init(Data a_data)
	{
		m_data = a_data != null ? a_data : new Data();
	}

	public Data GetData()
	{
		return m_data;
	}

	public T GetObjective<T>() where T : CombatObjective
	{
		foreach (CombatObjective objective in m_data.Objectives)
		{
			T found = objective as T;
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// Makes the spawner of a team's slot at its spawn point in the level: the spawner of the card
	/// when there is one, otherwise the team's spawner prefab at the slot's index.
	/// </summary>
	public AISpawner CreateSpawner(SpawnerInfo a_info)
	{
		AISpawner prefab;
		if (a_info.Card != null)
		{
			prefab = a_info.Card.AISpawnerPrefab;
		}
		else
		{
			List<AISpawner> spawners = a_info.Team == TeamType.Enemy ? m_data.EnemySpawners : m_data.FriendlySpawners;
			prefab = spawners[a_info.Index];
		}

		int location = a_info.LocationIndex >= 0 ? a_info.LocationIndex : a_info.Index;
		Transform spawnPoint = Level.Instance.GetSpawner(a_info.Team, location);

		AISpawner spawner = AISpawner.Create(prefab, a_info.Card, a_info.Team, spawnPoint, spawnPoint.position, spawnPoint.rotation);
		spawner.OnAISpawned += OnAISpawned;
		spawner.OnAISpawnerCompleted += OnAISpawnerCompleted;
		m_spawners.Add(spawner);
		return spawner;
	}

	/// <summary>
	/// Starts the fight: its clock runs and its end is watched from now on.
	/// </summary>
	public void Begin()
	{
		m_began = true;
		m_startTime = Time.time;
		m_timeElapsed = 0.0f;
	}

	public void Complete(CompleteContext a_context)
	{
		if (m_isComplete)
		{
			return;
		}

		m_isComplete = true;
		m_completeContext = a_context;
		AllowInput = false;

		if (OnComplete != null)
		{
			OnComplete(this);
		}
	}

	/// <summary>
	/// Ends the fight as lost, on the player.
	/// </summary>
	public void Fail()
	{
		if (m_isComplete)
		{
			return;
		}

		m_isComplete = true;
		m_completeContext = new CompleteContext
		{
			FinalObject = PlayerController.Instance != null ? PlayerController.Instance.gameObject : null,
			Success = false,
		};
		AllowInput = false;

		if (OnFailed != null)
		{
			OnFailed(this);
		}
	}

	private void Update()
	{
		if (!m_began || m_isComplete)
		{
			return;
		}

		m_timeElapsed = Time.time - m_startTime;

		PlayerController player = PlayerController.Instance;
		Destroyable playerDestroyable = player != null ? player.GetComponent<Destroyable>() : null;
		if (playerDestroyable != null && playerDestroyable.IsDead)
		{
			Fail();
			return;
		}

		if ((m_data.Duration > 0.0f && m_timeElapsed >= m_data.Duration) || AreObjectivesMet())
		{
			Complete(new CompleteContext { FinalObject = m_lastFinalObject, Success = true });
		}
	}

	private bool AreObjectivesMet()
	{
		List<CombatObjective> objectives = m_data.Objectives;
		if (objectives.Count == 0)
		{
			// Without objectives the fight is won once every enemy spawner is done.
			bool anyEnemies = false;
			foreach (AISpawner spawner in m_spawners)
			{
				if (spawner != null && spawner.Team == TeamType.Enemy)
				{
					anyEnemies = true;
					if (!spawner.IsComplete)
					{
						return false;
					}
				}
			}
			return anyEnemies;
		}

		bool any = false;
		bool all = true;
		foreach (CombatObjective objective in objectives)
		{
			if (objective.IsComplete)
			{
				any = true;
			}
			else
			{
				all = false;
			}
		}
		return m_data.ObjectiveRequirement == ObjectiveRequirementType.Any ? any : all;
	}

	private void OnAISpawned(AI a_ai)
	{
		if (a_ai.Ref != null && a_ai.Ref.ShowHealthBar && !m_aiWithHealthBars.Contains(a_ai))
		{
			m_aiWithHealthBars.Add(a_ai);
		}
	}

	private void OnAISpawnerCompleted(AISpawner a_spawner, GameObject a_finalObject, ICombatEffectContainer a_finalEffectContainer)
	{
		if (a_finalObject != null)
		{
			m_lastFinalObject = a_finalObject;
		}
	}
}
