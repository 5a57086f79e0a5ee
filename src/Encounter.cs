/*
 * Runs an encounter's behaviour graph for a card and tracks which encounters are active. Begin
 * pushes the encounter onto the static EncounterStack, bumps its history counts, places token and
 * shard bets, then starts the graph. When the graph ends, OnEndBehaviour pops its tree, after end
 * announcements for the lone outermost encounter, and CompleteEncounter pops EncounterStack and
 * fires OnEncounterEnd. A nested encounter runs its tree on its parent's tree stack, reusing the
 * parent's source and card. Page node entries are routed to the root encounter's OnCurrentPageSet,
 * and static helpers load encounter prefabs from asset bundles, synchronously or through a
 * coroutine.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fentera;
using Action = System.Action;
using NodeCanvas.Framework;

[Serializable]
public class Encounter : GraphOwner<EncounterTree>, ISerializationCallbackReceiver, IStringLibraryOwner, ICardProcessorOwner, IKeywordOwner, IStringLibraryProxy, ICardHolderProxy, ICardTaskSystem, IValidatable, ITaskHolderProxy
{
	/// <summary>
	/// Filled in two steps: StartPrefabLoad sets Async, then WaitForPrefabLoad sets Prefab once the
	/// load finishes.
	/// </summary>
	public class PrefabLoad
	{
		public Encounter Prefab;
		public AssetBundleLoadAssetOperation Async;
	}

	public delegate void EncounterDelegate(Encounter a_encounter);
	public delegate void PageDelegate(EncounterTree a_encounterTree, AnnouncementQueue a_announcementQueue, Page a_page);

	[SerializeField]
	private string m_id;

	private CardProcessor m_cardProcessor = new CardProcessor();

	private Card m_card;

	private IEncounterSource m_source;

	private IPreloadScene m_preloadScene;

	private bool m_isStairCombatEncounter;

	private Page m_currentPage;

	private Shop m_shop;

	private Encounter m_parentEncounter;

	/// <summary>
	/// Trees running under this encounter. RunBehaviour pushes its own tree here, a nested
	/// encounter pushes its tree onto its parent's stack, and RemoveBehaviour pops.
	/// </summary>
	private Stack<EncounterTree> m_encounterTreeStack = new Stack<EncounterTree>();

	/// <summary>
	/// Only Begin pushes and only CompleteEncounter pops; RunAsNestedBehaviour leaves this stack
	/// untouched.
	/// </summary>
	public static Stack<Encounter> EncounterStack = new Stack<Encounter>();

	private static Queue<EncounterCard> m_queuedEncounterCards = new Queue<EncounterCard>();

	/// <summary>
	/// Like the level history below, these per-id counts live only in static memory, unlike
	/// EncounterHistory, which reads the profile.
	/// </summary>
	private static Dictionary<string, int> m_dungeonEncounterHistory = new Dictionary<string, int>();

	private static Dictionary<string, int> m_levelEncounterHistory = new Dictionary<string, int>();

	public string path;

	public string treePath;

	public override string DefaultPrefabDirectory
	{
		get
		{
			return "/Prefabs/Encounters";
		}
	}

	public static Encounter Instance
	{
		get
		{
			return ((EncounterStack.Count > 0) ? EncounterStack.Peek() : null);
		}
	}

	public static Queue<EncounterCard> QueuedEncounterCards
	{
		get
		{
			return m_queuedEncounterCards;
		}
	}

	public static Dictionary<string, int> EncounterHistory
	{
		get
		{
			return ProfileManager.Instance.Profile.EncounterHistory;
		}
	}

	public static Dictionary<string, int> DungeonEncounterHistory
	{
		get
		{
			return m_dungeonEncounterHistory;
		}
	}

	public static Dictionary<string, int> LevelEncounterHistory
	{
		get
		{
			return m_levelEncounterHistory;
		}
	}

	/// <summary>
	/// Begin invokes this without a null check, so a handler has to be assigned before any
	/// encounter begins.
	/// </summary>
	public static EncounterDelegate OnEncounterStart { get; set; }

	public static EncounterDelegate OnEncounterEnd { get; set; }

	public string Id
	{
		get
		{
			return m_id;
		}

		set
		{
			m_id = value;
		}
	}

	public EncounterCard EncounterCard
	{
		get
		{
			return Card as EncounterCard;
		}
	}

	public IEncounterSource Source
	{
		get
		{
			return m_source;
		}
	}

	public bool HadCombat
	{
		get
		{
			List<ActionNode> allNodesOfType = base.graph.GetAllNodesOfType<ActionNode>();
			return allNodesOfType.Any((ActionNode a) => a.Action is CombatTask);
		}
	}

	public bool IsStairCombatEncounter
	{
		get
		{
			return m_isStairCombatEncounter;
		}

		set
		{
			m_isStairCombatEncounter = value;
		}
	}

	/// <summary>
	/// ShowEndAnnouncements_Show invokes this without a null check, while OnPageNodeEntered checks
	/// for null first.
	/// </summary>
	public PageDelegate OnCurrentPageSet { get; set; }

	public EncounterDelegate OnRefresh { get; set; }

	public StringLibrary StringLibrary
	{
		get
		{
			return GetComponent<StringLibrary>();
		}
	}

	public Shop Shop
	{
		get
		{
			return m_shop;
		}
	}

	public Encounter ParentEncounter
	{
		get
		{
			return m_parentEncounter;
		}
		set
		{
			m_parentEncounter = value;
		}
	}

	/// <summary>
	/// Reads and writes the profile's count stored under m_id; Begin adds one on each start.
	/// </summary>
	public int HistoryCount
	{
		get
		{
			return HistoryUtils.GetHistoryCount(EncounterHistory, m_id);
		}

		set
		{
			HistoryUtils.SetHistoryCount(EncounterHistory, m_id, value);
		}
	}

	public int DungeonHistoryCount
	{
		get
		{
			return HistoryUtils.GetHistoryCount(DungeonEncounterHistory, m_id);
		}

		set
		{
			HistoryUtils.SetHistoryCount(DungeonEncounterHistory, m_id, value);
		}
	}

	public int LevelHistoryCount
	{
		get
		{
			return HistoryUtils.GetHistoryCount(LevelEncounterHistory, m_id);
		}

		set
		{
			HistoryUtils.SetHistoryCount(LevelEncounterHistory, m_id, value);
		}
	}

	public Stack<EncounterTree> EncounterTreeStack
	{
		get
		{
			return m_encounterTreeStack;
		}
	}

	/// <summary>
	/// When the top tree's agent is another Encounter, that encounter is asked for its own current
	/// tree. For example, if the top tree belongs to nested encounter B, B's own stack is empty
	/// because its tree went onto the parent's stack, so B returns null and B's tree is returned.
	/// </summary>
	public EncounterTree CurrentEncounterTree
	{
		get
		{
			if (m_encounterTreeStack.Count > 0)
			{
				EncounterTree encounterTree = m_encounterTreeStack.Peek();
				Encounter encounter = encounterTree.agent.Object as Encounter;
				if (encounter != null && encounter != this)
				{
					EncounterTree currentEncounterTree = encounter.CurrentEncounterTree;
					if (currentEncounterTree != null)
					{
						return currentEncounterTree;
					}
				}
				return encounterTree;
			}
			return null;
		}
	}

	/// <summary>
	/// Lazily yields enemy spawner cards first, then friendly ones, skipping cards that are not
	/// SpawnerCard.
	/// </summary>
	public static IEnumerable<SpawnerCard> CombatSpawnerCards
	{
		get
		{
			DeckManager deckManager = DeckManager.Instance;
			for (int i = 0; i < deckManager.EnemyContainer.Cards.Count; i++)
			{
				SpawnerCard spawnerCard = deckManager.EnemyContainer.Cards[i] as SpawnerCard;
				if (spawnerCard != null)
				{
					yield return spawnerCard;
				}
			}
			for (int j = 0; j < deckManager.FriendlyContainer.Cards.Count; j++)
			{
				SpawnerCard spawnerCard2 = deckManager.FriendlyContainer.Cards[j] as SpawnerCard;
				if (spawnerCard2 != null)
				{
					yield return spawnerCard2;
				}
			}
		}
	}

	public bool IsTokenPossible
	{
		get
		{
			return true;
		}
	}

	public List<EncounterCard> SequenceEncounterCards
	{
		get
		{
			List<EncounterCard> list = new List<EncounterCard>();
			return list;
		}
	}

	/// <summary>
	/// Empty when there is no graph; otherwise searched from the prime node by GetSummary.
	/// </summary>
	public string Summary
	{
		get
		{
			if (base.graph != null)
			{
				return GetSummary(base.graph.primeNode);
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// Returns null for an empty link. If no prefab has been loaded yet, it logs a warning, loads
	/// the asset synchronously and caches its Encounter component in a_prefabLoad, so later calls
	/// reuse it.
	/// </summary>
	public static Encounter ResolveEncounterPrefab(string a_assetBundleLink, PrefabLoad a_prefabLoad, UnityEngine.Object a_context)
	{
		if (string.IsNullOrEmpty(a_assetBundleLink))
		{
			return null;
		}
		if (a_prefabLoad.Prefab == null)
		{
			Debug.LogWarning(a_context.name + " is trying to resolve the encounter prefab at an unexpected time", a_context);
			GameObject gameObject = AssetBundleManager.Instance.LoadAsset<GameObject>(a_assetBundleLink);
			a_prefabLoad.Prefab = gameObject.GetComponent<Encounter>();
		}
		return a_prefabLoad.Prefab;
	}

	/// <summary>
	/// False when the manager returns no operation; WaitForPrefabLoad then skips loading and only
	/// runs its callback.
	/// </summary>
	public static bool StartPrefabLoad(string a_assetBundleLink, PrefabLoad a_prefabLoad)
	{
		a_prefabLoad.Async = AssetBundleManager.Instance.LoadAssetAsync<GameObject>(a_assetBundleLink);
		return a_prefabLoad.Async != null;
	}

	/// <summary>
	/// Steps the operation itself with MoveNext, yielding each Current, then takes the Encounter
	/// component from the loaded GameObject. The callback runs whether or not a load was started.
	/// </summary>
	public static IEnumerator WaitForPrefabLoad(PrefabLoad a_prefabLoad, Action a_callback = null)
	{
		if (a_prefabLoad.Async != null)
		{
			while (a_prefabLoad.Async.MoveNext())
			{
				yield return a_prefabLoad.Async.Current;
			}
			GameObject gameObject = a_prefabLoad.Async.GetAsset<GameObject>();
			a_prefabLoad.Prefab = gameObject.GetComponent<Encounter>();
		}
		if (a_callback != null)
		{
			a_callback();
		}
	}

	private void Update()
	{
		m_cardProcessor.Update();
	}

	public void Begin(Card a_card, Action a_callback)
	{
		Debug.Log("Begin Encounter: " + base.gameObject.name);
		// The save mark is taken only for the outermost encounter; CompleteEncounter clears it
		// once the stack is empty again.
		if (EncounterStack.Count == 0)
		{
			SaveScum.Mark();
		}
		EncounterStack.Push(this);
		// Must be set before Refresh, which reads the card's token owner, shard type and
		// DontBetToken flag.
		m_card = a_card;
		base.gameObject.AddComponent<DontDestroyOnLoad>();
		HistoryCount++;
		DungeonHistoryCount++;
		LevelHistoryCount++;
		Refresh();
		Analytics.CacheEncounter(this);
		OnEncounterStart(this);
		// The card is passed as the source only if it implements IEncounterSource; otherwise the
		// source is null.
		RunBehaviour(a_card as IEncounterSource, delegate
		{
			CompleteEncounter(this, a_callback);
		});
	}

	/// <summary>
	/// The tree is pushed before EnterPrimeNode so it is already on the stack when its first node
	/// runs.
	/// </summary>
	public void RunBehaviour(IEncounterSource a_source, Action a_callback)
	{
		m_source = a_source;
		SubscribeToChoices(this, base.graph);
		StartBehaviour(delegate
		{
			OnEndBehaviour(this, null, a_callback);
		});
		m_encounterTreeStack.Push(behaviour);
		behaviour.EnterPrimeNode();
	}

	/// <summary>
	/// Takes the parent's source and card and pushes onto the parent's tree stack, so
	/// OnEndBehaviour pops from the parent.
	/// </summary>
	public void RunAsNestedBehaviour(Encounter a_parentEncounter, Action a_callback)
	{
		m_source = a_parentEncounter.Source;
		SubscribeToChoices(a_parentEncounter, base.graph);
		m_card = a_parentEncounter.Card;
		StartBehaviour(delegate
		{
			OnEndBehaviour(this, a_parentEncounter, a_callback);
		});
		a_parentEncounter.m_encounterTreeStack.Push(behaviour);
		AnnouncementsCollection.Pass(a_parentEncounter.behaviour.Announcements, behaviour.Announcements);
		behaviour.EnterPrimeNode();
	}

	/// <summary>
	/// A nested end pops the parent's stack at once. A top-level end shows end announcements only
	/// when this encounter is the single entry on EncounterStack; otherwise it pops straight away.
	/// </summary>
	private void OnEndBehaviour(Encounter a_encounter, Encounter a_parentEncounter, Action a_callback)
	{
		if (a_parentEncounter != null)
		{
			RemoveBehaviour(a_parentEncounter, a_callback);
			return;
		}
		Encounter encounter = null;
		if (EncounterStack.Count == 1)
		{
			encounter = EncounterStack.Peek();
		}
		if (encounter != null && encounter == a_encounter)
		{
			ShowEndAnnouncements(a_encounter, delegate
			{
				RemoveBehaviour(a_encounter, a_callback);
			});
		}
		else
		{
			RemoveBehaviour(a_encounter, a_callback);
		}
	}

	private void RemoveBehaviour(Encounter a_encounter, Action a_callback)
	{
		a_encounter.m_encounterTreeStack.Pop();
		if (a_callback != null)
		{
			a_callback();
		}
	}

	private void ShowEndAnnouncements(Encounter a_encounter, Action a_callback)
	{
		global::Fentera.EventManager.Trigger<SimpleEventPreEndEncounterAnnouncements>(Agent.Make(a_encounter), delegate
		{
			ShowEndAnnouncements_Show(a_encounter, a_callback);
		});
	}

	/// <summary>
	/// Runs only if the player did not die and the end queue has items. It then sets an empty Page
	/// whose option runs the callback, so the tree is popped only after the player picks that
	/// option.
	/// </summary>
	private void ShowEndAnnouncements_Show(Encounter a_encounter, Action a_callback)
	{
		AnnouncementQueue end = a_encounter.behaviour.Announcements.End;
		if (Player.Instance.DeathType == Character.DeathType.DidNotDie && end.Any)
		{
			Page page = new Page();
			page.OnExecuteOption = delegate
			{
				a_callback();
			};
			OnCurrentPageSet(a_encounter.behaviour, end, page);
		}
		else
		{
			a_callback();
		}
	}

	/// <summary>
	/// The callback runs last, after OnEncounterEnd has fired and the encounter has left
	/// EncounterStack.
	/// </summary>
	private void CompleteEncounter(Encounter a_encounter, Action a_callback)
	{
		Debug.Log("Completed Encounter " + a_encounter.gameObject.name);
		Voice.Instance.PostTrigger(Voice.Trigger.EncounterComplete);
		if (OnEncounterEnd != null)
		{
			OnEncounterEnd(a_encounter);
		}
		EncounterStack.Pop();
		if (EncounterStack.Count == 0)
		{
			SaveScum.Clear();
		}
		if (a_callback != null)
		{
			a_callback();
		}
	}

	/// <summary>
	/// Walks the ParentEncounter chain to its root and attaches the root's handler to each page
	/// node, so every page reaches the root's OnCurrentPageSet. UnsubscribeToChoices resolves the
	/// root the same way to detach it.
	/// </summary>
	public static void SubscribeToChoices(Encounter a_encounter, Graph a_graph)
	{
		Encounter encounter;
		for (encounter = a_encounter; encounter.ParentEncounter != null; encounter = encounter.ParentEncounter)
		{
		}
		foreach (Node allNode in a_graph.allNodes)
		{
			PageNode pageNode = allNode as PageNode;
			if (pageNode != null)
			{
				pageNode.OnEntered += encounter.OnPageNodeEntered;
			}
		}
	}

	public static void UnsubscribeToChoices(Encounter a_encounter, Graph a_graph)
	{
		Encounter encounter;
		for (encounter = a_encounter; encounter.ParentEncounter != null; encounter = encounter.ParentEncounter)
		{
		}
		foreach (Node allNode in a_graph.allNodes)
		{
			PageNode pageNode = allNode as PageNode;
			if (pageNode != null)
			{
				pageNode.OnEntered -= encounter.OnPageNodeEntered;
			}
		}
	}

	private void OnPageNodeEntered(EncounterTree a_tree, PageNode a_node)
	{
		if (OnCurrentPageSet != null)
		{
			OnCurrentPageSet(a_tree, a_tree.Announcements.Page, a_node.Page);
		}
	}

	/// <summary>
	/// A token bet needs a token owner not already in play and DontBetToken unset; a shard bet
	/// needs a shard type that ShardManager says can be given.
	/// </summary>
	private void Refresh()
	{
		TokenManager instance = TokenManager.Instance;
		TokenOwner tokenOwner = m_card.TokenOwner;
		if (tokenOwner != null && !TokenOwner.IsInPlay(tokenOwner, ProfileManager.Instance.Profile) && IsTokenPossible && !m_card.DontBetToken)
		{
			tokenOwner.BuildTokenInstance();
			instance.PlaceBet(Card);
		}
		ShardType shardType = m_card.ShardType;
		if (shardType != null && ShardManager.CanGiveShard(m_card, ProfileManager.Instance.Profile) && !m_card.DontBetToken)
		{
			ShardManager.Instance.PlaceBet(Card);
		}
		if (OnRefresh != null)
		{
			OnRefresh(this);
		}
	}

	/// <summary>
	/// Depth-first search. A page node gives its SummaryKey, and a condition node gives the first
	/// non-empty result among its targets in connection order. Any other node gives empty, so
	/// searching stops there. For example, a condition whose first target is an action node and
	/// second a page returns the page's key.
	/// </summary>
	private string GetSummary(Node a_node)
	{
		PageNode pageNode = a_node as PageNode;
		if (pageNode != null)
		{
			return pageNode.Page.SummaryKey;
		}
		ConditionNode conditionNode = a_node as ConditionNode;
		if (conditionNode != null)
		{
			foreach (Connection outConnection in conditionNode.outConnections)
			{
				string summary = GetSummary(outConnection.targetNode);
				if (!string.IsNullOrEmpty(summary))
				{
					return summary;
				}
			}
		}
		return string.Empty;
	}

	public void CreateShop(Shop.ShopData a_shopData)
	{
		m_shop = new Shop(a_shopData);
	}

	/// <summary>
	/// Stops at the first action node whose task is a T.
	/// </summary>
	public bool HasActionTask<T>() where T : ActionTask
	{
		List<ActionNode> allNodesOfType = base.graph.GetAllNodesOfType<ActionNode>();
		foreach (ActionNode item in allNodesOfType)
		{
			if (item.Action is T)
			{
				return true;
			}
		}
		return false;
	}

	public void OnBeforeSerialize()
	{
	}

	public void OnAfterDeserialize()
	{
	}

	public CardProcessor CardProcessor
	{
		get
		{
			return m_cardProcessor;
		}
	}

	/// <summary>
	/// Only tasks that themselves implement IKeywordOwner contribute keywords.
	/// </summary>
	public IEnumerable<Keyword> Keywords
	{
		get
		{
			foreach (Task task in GetTasks())
			{
				IKeywordOwner keywordOwner = task as IKeywordOwner;
				if (keywordOwner != null)
				{
					foreach (Keyword keyword in keywordOwner.Keywords)
					{
						yield return keyword;
					}
				}
			}
		}
	}

	/// <summary>
	/// Per encounter node, the live instance's library is preferred over the prefab's; nodes with
	/// neither are skipped.
	/// </summary>
	public IEnumerable<StringLibrary> ProxyStringLibraries
	{
		get
		{
			List<EncounterNode> nodes = base.graph.GetAllNodesOfType<EncounterNode>();
			for (int i = 0; i < nodes.Count; i++)
			{
				EncounterNode encounterNode = nodes[i];
				if (encounterNode.EncounterInstance != null)
				{
					yield return encounterNode.EncounterInstance.StringLibrary;
				}
				else if (encounterNode.EncounterPrefab != null)
				{
					yield return encounterNode.EncounterPrefab.StringLibrary;
				}
			}
		}
	}

	/// <summary>
	/// Yields nothing unless the blackboard is a concrete Blackboard; otherwise yields each
	/// variable value that is an ICardHolder.
	/// </summary>
	public IEnumerable<ICardHolder> GetCardHolders()
	{
		if (blackboard is Blackboard)
		{
			foreach (Variable variable in ((Blackboard)blackboard).variables.Values)
			{
				ICardHolder holder = variable.value as ICardHolder;
				if (holder != null)
				{
					yield return holder;
				}
			}
		}
	}

	public IEnumerable<ICardHolderProxy> GetCardHolderProxies()
	{
		yield break;
	}

	public IEnumerable<ITaskHolder> GetTaskHolders()
	{
		return TaskHolderProxy.Make(this).GetTaskHolders();
	}

	public IEnumerable<ITaskHolderProxy> GetTaskHolderProxies()
	{
		return TaskHolderProxy.Make(this).GetTaskHolderProxies();
	}

	public Card Card
	{
		get
		{
			return m_card;
		}
	}

	public IEnumerable<IValidatable> Validatables
	{
		get
		{
			return Enumerable.Empty<IValidatable>();
		}
	}

	/// <summary>
	/// Calls Validate on each task of every holder returned by GetTaskHolders.
	/// </summary>
	public void Validate(UnityEngine.Object a_context, Action<UnityEngine.Object, string> a_failCallback)
	{
		foreach (ITaskHolder taskHolder in GetTaskHolders())
		{
			foreach (Task task in taskHolder.Tasks)
			{
				task.Validate();
			}
		}
	}
}
