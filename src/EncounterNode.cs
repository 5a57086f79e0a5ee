using UnityEngine;
using System.Collections.Generic;
using NodeCanvas.Framework;

/// <summary>
/// Base node for an encounter that will have child connections depending on the
/// a batch of conditions
/// </summary>
public abstract class EncounterNode : ConditionNode, ITaskHolderProxy, ICardHolder, ICardHolderProxy
{
	#region Public Properties

	public Encounter EncounterInstance
	{
		get { return m_encounterInstance; }
	}

	#endregion

	#region Protected Properties

	public abstract bool LazyInstantiate { get; }

	public abstract Encounter EncounterPrefab { get; }
	#endregion

	#region Data Members

	/// <summary>
	/// List of conditions to use for child connections
	/// </summary>
	[SerializeField]
	[HideInInspector]
	public List<ConditionTask> m_conditions = new List<ConditionTask>();

	private Encounter m_encounterInstance;

	private Encounter m_parent;

	/// <summary>
	/// Primes the encounter before the encounter node run through
	/// </summary>
	[SerializeField]
	[HideInInspector]
	[IncludeParseVariables]
	public BlackboardPrimer m_bbPrimer = new BlackboardPrimer();

	#endregion

	#region Node Methods

	public override List<ConditionTask> Conditions
	{
		get { return m_conditions; }
	}

	public IBlackboard NestedBlackboard
	{
		get
		{
			if (EncounterInstance != null)
			{
				return EncounterInstance.blackboard;
			}
			// Before instantiation the prefab's blackboard stands in.
			var encPrefab = EncounterPrefab;
			if (encPrefab != null)
			{
				return encPrefab.blackboard;
			}

			return null;
		}
	}

	public override void OnChildConnected(int a_index)
	{
		//Make sure to add also in the conditions
		if (m_conditions.Count < outConnections.Count)
		{
			// Only inserts while conditions are fewer than connections, keeping the two lists
			// index-aligned.
			m_conditions.Insert(a_index, null);
		}
	}

	public override void OnChildDisconnected(int a_index)
	{
		//Make sure to remove also from the conditions
		m_conditions.RemoveAt(a_index);
	}
	#endregion

	#region Public Methods

	/// <summary>
	/// Called when entering the node
	/// </summary>
	protected override void OnEnter(Agent a_agent, IBlackboard a_blackboard, List<IBlackboard> a_nestedBlackboards)
	{
		// The agent's component must be an Encounter; in lazy mode a null parent throws on the
		// next line.
		m_parent = a_agent.Component as Encounter;

		// If lazy, instantiate on the way through parent node
		if (LazyInstantiate)
		{
			// Lazy nodes get a fresh instance on every entry. Non-lazy nodes rely on
			// InstantiateEncounter having been called beforehand.
			InstantiateEncounter(m_parent.behaviour, m_parent.transform);
		}

		// With no instance or no graph the node succeeds immediately and still picks a branch.
		if (EncounterInstance == null || EncounterInstance.graph == null)
		{
			OnNestedComplete(a_agent, a_blackboard, a_nestedBlackboards);
		}
		else
		{
			this.status = NodeCanvas.Status.Running;
			// Parent and primed blackboard are set before the nested run so the nested graph
			// starts with them.
			EncounterInstance.ParentEncounter = m_parent;

			m_bbPrimer.Apply(EncounterInstance.blackboard);
			
			EncounterInstance.RunAsNestedBehaviour(m_parent, () =>
			{
				OnNestedComplete(a_agent, a_blackboard, a_nestedBlackboards);
			});
		}
	}

	protected override void OnExit()
	{
		base.OnExit();

		// If lazy, destroy in parent
		if (m_parent != null && LazyInstantiate && m_encounterInstance != null)
		{
			// Removed from the parent's nested list before destruction so the parent keeps no
			// destroyed entry.
			m_parent.behaviour.RemoveNestedEncounterInstance(m_encounterInstance);
			Object.Destroy(m_encounterInstance.gameObject);
		}
	}

	/// <summary>
	/// Instantiates the nested encounter from the prefab
	/// </summary>
	public void InstantiateEncounter(EncounterTree a_parent, Transform a_transform)
	{
		var encounterPrefab = EncounterPrefab;
		if (encounterPrefab != null)
		{
			Encounter instance = a_parent.GetNestedEncounterInstance(
									encounterPrefab,
									a_transform);
			m_encounterInstance = instance;
			OnInstantiateEncounter(m_encounterInstance);
		}
	}

	/// <summary>
	/// Initializes the encounter instance from the prefab
	/// </summary>
	protected virtual void OnInstantiateEncounter(Encounter a_encounter)
	{
	}

	/// <summary>
	/// Called when the nested encounter completes
	/// </summary>
	private void OnNestedComplete(Agent a_agent, IBlackboard a_blackboard, List<IBlackboard> a_nestedBlackboards)
	{
		this.status = NodeCanvas.Status.Success;

		EncounterTree et = null;
		if (this.EncounterInstance != null)
		{
			// Unsubscribe on the way out.
			Encounter.UnsubscribeToChoices(a_agent.Component as Encounter, this.EncounterInstance.graph);

			et = this.EncounterInstance.graph as EncounterTree;
		}

		// Instant transition to a new tree overrides connection
		if (et != null)
		{
			// Relay announcements
			AnnouncementsCollection.Pass(et.Announcements, this.EncounterTree.Announcements);

			// Relay continue disabling
			if (et.DisableContinue)
			{
				// Only ever raised here; a nested tree never clears the parent's flag.
				this.EncounterTree.DisableContinue = true;
			}
		}

		// Evaluated after the nested run, so conditions see values it wrote. The index may be -1.
		int index = GetOutConnectionIndex(a_agent, a_blackboard, a_nestedBlackboards);
		this.EncounterTree.Continue(index);
	}

	#endregion

	#region ITaskHolderProxy Impelmentation

	public IEnumerable<ITaskHolder> GetTaskHolders()
	{
		yield break;
	}

	/// <summary>
	/// Accessor to nested encounter
	/// </summary>
	public IEnumerable<ITaskHolderProxy> GetTaskHolderProxies()
	{
		var encounterPrefab = EncounterPrefab;
		if (encounterPrefab != null)
		{
			yield return encounterPrefab;
		}
	}

	#endregion

	#region ICardHolderProxy Implementation

	/// <summary>
	/// Accessor by default to cards found on the encounter
	/// </summary>
	public virtual IEnumerable<Card> GetCards()
	{
		var encounterPrefab = EncounterPrefab;
		if (encounterPrefab != null)
		{
		}

		yield break;
	}

	public IEnumerable<ICardHolder> GetCardHolders()
	{
		yield break;
	}

	public IEnumerable<ICardHolderProxy> GetCardHolderProxies()
	{
		var encounterPrefab = EncounterPrefab;
		if (encounterPrefab != null)
		{
			yield return encounterPrefab;
		}
	}

	#endregion
}
