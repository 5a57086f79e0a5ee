/*
 * Component describing one possible result of a trial. It carries a success or failure tag, a card
 * trait, an inclusive difficulty range, an optional condition task and an encounter prefab played
 * in two phases. IsCompatible filters outcomes by exact type, difficulty range and condition. Init
 * loads the prefab, runs its behaviour, destroys it and calls back. Resolve loads it again, shows
 * it on the encounter panel, passes its announcements to the default collection and calls back
 * with this outcome. The component is also the condition task's owner system, so the task
 * evaluates against this blackboard.
 */
using Fentera.Data;
using Fentera.UI;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Serialization;
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class TrialOutcome : MonoBehaviour, IAsset, ISerializationCallbackReceiver, IKeywordOwner, ITaskHolder, ITaskSystem
{
	//------------------------------------------------------------------
	// nested types

	public enum PhaseType
	{
		Init,
		Resolve
	}

	[SerializeField]
	public enum OutcomeType
	{
		Success,
		Failure
	}

	//------------------------------------------------------------------
	// serialized fields

	[SerializeField]
	[HideInInspector]
	private string m_id;

	[SerializeField]
	[HideInInspector]
	private string m_assetGuid;

	[SerializeField]
	[HideInInspector]
	[AssetBundleLink( typeof(Encounter), "encounters", true )]
	private string m_encounterPrefab;

	[SerializeField]
	[HideInInspector]
	private Blackboard m_blackboard;

	[SerializeField]
	[HideInInspector]
	private OutcomeType m_type = OutcomeType.Success;

	[SerializeField]
	[HideInInspector]
	private Card.CardTrait m_cardTrait;

	[SerializeField]
	private int m_minDifficulty = 0;

	/// <summary>
	/// Together with a minimum of 0, a new outcome accepts every difficulty up to the trial
	/// maximum.
	/// </summary>
	[SerializeField]
	private int m_maxDifficulty = Trial.MaxDifficulty;
	
	[SerializeField]
	private bool m_assetVisible;

	[SerializeField]
	private ConditionTask m_conditionTask = null;

	[SerializeField]
	[HideInInspector]
	private string m_conditionTaskString;

	[SerializeField]
	private bool m_universal = true;

	/// <summary>
	/// Phase records which of Init or Resolve was last started. Difficulty comes from Init or Load,
	/// not from the serialized range.
	/// </summary>
	private PhaseType m_phase;
	private int m_difficulty;
	
	/// <summary>
	/// One load state is shared by Init and Resolve, so both phases resolve the prefab through it.
	/// </summary>
	private Encounter.PrefabLoad m_encounterPrefabLoad = new Encounter.PrefabLoad();

	//------------------------------------------------------------------
	// abstract properties

	public abstract Type InputType { get; }

	//------------------------------------------------------------------
	// protected methods

	protected TrialOutcome() {}

	//------------------------------------------------------------------
	// properties

	public PhaseType Phase
	{
		get { return m_phase; }
	}
	
	public Encounter EncounterPrefab
	{
		// Resolved through the shared load state, so it is read only after WaitForPrefabLoad has
		// called back.
		get { return Encounter.ResolveEncounterPrefab( m_encounterPrefab, m_encounterPrefabLoad, this ); }
	}

	public OutcomeType Type
	{
		get { return m_type; }
	}

	public Card.CardTrait CardTrait
	{
		get { return m_cardTrait; }
	}

	public int Difficulty
	{
		get { return m_difficulty; }
	}

	public int MinDifficulty
	{
		get { return m_minDifficulty; }
	}

	public int MaxDifficulty
	{
		get { return m_maxDifficulty; }
	}

	public ConditionTask ConditionTask
	{
		get { return m_conditionTask; }
		set { m_conditionTask = value; }
	}

	public bool Universal
	{
		get { return m_universal; }
	}

	//------------------------------------------------------------------
	// public methods (static)

	public static bool IsCompatible( Trial a_trial, TrialOutcome a_outcome )
	{
		if ( a_outcome == null )
		{
			return false;
		}

		// Exact type comparison: a subclass of the trial's outcome type does not match.
		if ( a_outcome.GetType() != a_trial.OutcomeType )
		{
			return false;
		}

		// Both bounds are inclusive: with a range of 2..4, difficulties 2 and 4 pass while 1 and 5
		// fail.
		if ( a_trial.Difficulty < a_outcome.MinDifficulty )
		{
			return false;
		}

		if ( a_trial.Difficulty > a_outcome.MaxDifficulty )
		{
			return false;
		}

		// An outcome without a condition passes. Otherwise the condition is checked with this
		// outcome's agent and blackboard, with no nested blackboards.
		if ( a_outcome.ConditionTask != null
			&& !a_outcome.ConditionTask.CheckCondition( a_outcome.agent, a_outcome.blackboard, a_outcome.nestedBlackboards ) )
		{
			return false;
		}

		return true;
	}

	//------------------------------------------------------------------
	// MonoBehaviour implementation

	private void OnEnable()
	{
		// On each enable, tasks are pointed at this object as owner before the blackboard fields
		// are bound.
		SendTaskOwnerDefaults();

		UpdateBBFields();
	}

	//------------------------------------------------------------------
	// public methods

	public void UpdateBBFields()
	{
		BBParameter.SetBBFields( this, m_blackboard, null );

		UpdateTraitBBFields();
	}

	public void UpdateTraitBBFields()
	{
		Card.CardTrait.UpdateBBFields( CardTrait, blackboard, gameObject );
	}

	public TrialOutcomeData Save()
	{
		var saveData = new TrialOutcomeData();

		// Save stores the id, blackboard and difficulty. Load restores only the blackboard and
		// difficulty onto the outcome it is called on.
		saveData.Id             = AssetId;
		saveData.BlackboardData = m_blackboard.Save();

		saveData.Difficulty     = Difficulty;

		return saveData;
	}

	public void Load( TrialOutcomeData a_data )
	{
		m_blackboard.Load( a_data.BlackboardData );

		m_difficulty = a_data.Difficulty;
	}


	//------------------------------------------------------------------
	// public methods: init

	/// <summary>
	/// Makes an instance of this outcome under a_parent.
	/// </summary>
	public TrialOutcome Instantiate( Transform a_parent )
	{
		return ObjectUtils.Instantiate( this, a_parent, true );
	}

	public void Init( TrialCard a_trialCard, int a_difficulty, Action a_callback )
	{
		m_phase = PhaseType.Init;
		m_difficulty = a_difficulty;
		
		Encounter.StartPrefabLoad( m_encounterPrefab, m_encounterPrefabLoad );
		StartCoroutine( Encounter.WaitForPrefabLoad( m_encounterPrefabLoad, 
			() => { Init_StartEncounter( a_trialCard, a_callback ); }
		) );
	}
	
	private void Init_StartEncounter( TrialCard a_trialCard, Action a_callback )
	{
		// The encounter instance shares this outcome's blackboard, so its behaviour reads and
		// writes the same variables.
		var initEncounter = (Encounter)Instantiate( EncounterPrefab );
		initEncounter.blackboard = blackboard;
		
		initEncounter.RunBehaviour( a_trialCard, ()=>{ OnInitComplete( initEncounter, a_callback ); });
	}
	
	private void OnInitComplete( Encounter a_initEncounter, Action a_callback )
	{
		// The init encounter is destroyed before the callback runs.
		Destroy( a_initEncounter.gameObject );
		
		if ( a_callback != null )
		{
			a_callback();
		}
	}

	//------------------------------------------------------------------
	// public methods: resolve

	public void Resolve( TrialCard a_trialCard, Action<TrialOutcome> a_callback)
	{
		m_phase = PhaseType.Resolve;
		
		Encounter.StartPrefabLoad( m_encounterPrefab, m_encounterPrefabLoad );
		StartCoroutine( Encounter.WaitForPrefabLoad( m_encounterPrefabLoad, 
			() => { Resolve_BeginEncounter( a_trialCard, a_callback ); }
		) );
	}
	
	private void Resolve_BeginEncounter( TrialCard a_trialCard, Action<TrialOutcome> a_callback)
	{
		var encounter = (Encounter)Instantiate( EncounterPrefab );

		encounter.blackboard = blackboard;

		// The encounter is attached to the panel for display and detached again in
		// Resolve_Complete.
		CardTableManager.Instance.EncounterPanel.AttachEncounter( encounter );

		encounter.Begin( a_trialCard, () => { Resolve_Complete( encounter, a_callback ); } );
	}

	private void Resolve_Complete( Encounter a_encounter, Action<TrialOutcome> a_callback)
	{
		CardTableManager.Instance.EncounterPanel.DetachEncounter( a_encounter );
		
		// Block selection
		UISelection.BlockSelection( Map.Instance.SelectableGroup );

		// Passes existing Announcements on to Default.
		var passAnnouncements = new AnnouncementsCollection( a_encounter.behaviour.Announcements );
		Destroy( a_encounter.gameObject );
		
		var defaultAnnouncements = Announcement.DefaultAnnouncementsCollection;
		if ( defaultAnnouncements != null )
		{
			AnnouncementsCollection.Pass( passAnnouncements, defaultAnnouncements );
		}

		if ( a_callback != null )
		{
			a_callback( this );
		}
	}

	//------------------------------------------------------------------
	// IAsset implementation

	public string AssetId
	{
		get { return m_id; }
	}

	public string AssetGuid
	{
		get { return m_assetGuid; }
	}

	//------------------------------------------------------------------
	// ISerializationCallbackReceiver implementation: SERIALIZE

	public void OnBeforeSerialize()
	{
	}

	//------------------------------------------------------------------
	// ISerializationCallbackReceiver implementation: DESERIALIZE

	public void OnAfterDeserialize()
	{
		// With runtime optimisations on and a positive instance ID, the serialized ConditionTask
		// is kept and the JSON string is ignored.
		if ( JSONSerializer.RuntimeOptimisations
			&& GetInstanceID() > 0 )
		{
			return;
		}

		if ( !string.IsNullOrEmpty( m_conditionTaskString ) )
		{
			m_conditionTask = JSONSerializer.Deserialize<ConditionTask>( m_conditionTaskString );
		}
	}

	//------------------------------------------------------------------
	// IKeywordOwner implementation

	public IEnumerable<Keyword> Keywords
	{
		get
		{
			// Outcomes expose no keywords.
			yield break;
		}
	}

	//------------------------------------------------------------------
	// ITaskHolder

	public IEnumerable<Task> Tasks
	{
		get
		{
			// Yields the condition task only when one is set, so an outcome without a condition
			// has no tasks.
			if ( m_conditionTask != null )
			{
				yield return m_conditionTask;
			}
		}
	}

	public Agent agent
	{
		// Builds a new Agent from this object on every access.
		get { return Agent.Make( this ); }
	}

	public IBlackboard blackboard
	{
		get { return m_blackboard; }
	}

	public List<IBlackboard> nestedBlackboards
	{
		get { return null; }
	}

	public float elapsedTime
	{
		get { return 0; }
	}

	public UnityEngine.Object baseObject
	{
		get { return this; }
	}

	public void SendTaskOwnerDefaults()
	{
		foreach( var task in Tasks )
		{
			task.SetOwnerSystem( this );
		}
	}

	public void SendEvent( EventData eventData )
	{
		if ( eventData != null )
		{
			var agentRef = agent;
			if ( !agentRef.IsNull )
			{
				// SendMessage with DontRequireReceiver, so a GameObject without an OnCustomEvent
				// handler raises no error.
				agent.gameObject.SendMessage( "OnCustomEvent", eventData, SendMessageOptions.DontRequireReceiver );
			}
		}
	}
}

//------------------------------------------------------------------
// outcome taking a typed input

public abstract class TrialOutcome<T> : TrialOutcome
{
	/// <summary>
	/// Set by Trial&lt;T&gt;.ApplyOutcomeInput from the trial's Output.
	/// </summary>
	private T m_input;

	protected TrialOutcome() {}

	public override Type InputType
	{
		get { return typeof(T); }
	}

	public T Input
	{
		get { return m_input; }
		set { m_input = value; }
	}
}
