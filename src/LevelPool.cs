using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Pool of all AI and other objects required for a level.
/// </summary>
/// <remarks>
/// Using this class improves performance, as well as making sure that all necessary objects are rendered together at the start of a level,
/// to avoid lags later on.
/// </remarks>
public partial class LevelPool : MonoBehaviour
{
	#region Object classes

	[Serializable]
	public class ObjectPair
	{
		public UnityEngine.Object Prefab;
		public UnityEngine.Object Instance;
	}

	#endregion

	private static LevelPool m_instance;
	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static LevelPool Instance { get { return m_instance; } }

	/// <summary>
	/// The objects stored by this pool. At any given time an object can only exist in one of three states:
	/// <list type="number">
	/// <item>Persistent in the pool. Only Prefab is set.</item>
	/// <item>Cached, not spawned. Only Prefab is set. Implies ObjectsByPrefab contains this object. Requires Instance creation to be spawned, needs no disk access.</item>
	/// <item>Cached, spawned. Both Prefab and Instance are set. Does not require cloning or disk access.</item>
	/// </list>
	/// </summary>
	private ObjectPair[] m_objectPairs;

	/// <summary>
	/// Actual cached objects. Placed here when a prefab isn't needed anymore for this level, used when the prefab is spawned.
	/// </summary>
	private Dictionary<UnityEngine.Object, List<UnityEngine.Object>> m_objectsByPrefab;

	/// <summary>
	/// The AI used by all spawners in this level.
	/// </summary>
	private AI[] m_ai;

	/// <summary>
	/// Models used by the cached AI.
	/// </summary>
	private Model[] m_models;

	/// <summary>
	/// The behaviour trees to cache.
	/// </summary>
	private BehaviourTree[] m_behaviourTrees;

	/// <summary>
	/// Gets the origin transform, around which the AI will get cloned.
	/// </summary>
	/// <value>The origin.</value>
	private Transform Origin { get { return Level.Instance.PlayerSpawn; } }
	/// <summary>
	/// Write position into m_objectPairs, shared across the three sliced passes.
	/// </summary>
	private int mSlicedIndex;

	void Awake()
	{
		m_instance = this;

		// The dictionary must exist before Init, because InitObjectPair writes into it. Init does
		// nothing while m_objectPairs is null.
		m_objectsByPrefab = new Dictionary<UnityEngine.Object, List<UnityEngine.Object>>();

		Init();
	}

	void OnDestroy()
	{
		m_instance = null;
	}

	/// <summary>
	/// Moves all cached prefabs to the cached object collection, so they're available when spawners actually need them.
	/// </summary>
	public void Init()
	{
		if (m_objectPairs != null)
		{
			foreach (ObjectPair pair in m_objectPairs)
			{
				InitObjectPair(pair);
			}
		}
	}

	/// <summary>
	/// Gets a previously cached object if available. If not, returns null and the calling code can then load a copy from the disk.
	/// </summary>
	/// <returns>The cached object, or null.</returns>
	public T Get<T>(T a_prefab) where T : UnityEngine.Component
	{
		List<UnityEngine.Object> objects;
		// Hands out the last cached copy, once only. An emptied list is removed, so later calls
		// for that prefab return null.
		if (m_objectsByPrefab.TryGetValue(a_prefab, out objects))
		{
			UnityEngine.Object o = objects[objects.Count - 1];
			objects.RemoveAt(objects.Count - 1);

			if (objects.Count == 0)
				m_objectsByPrefab.Remove(a_prefab);

			return o as T;
		}

		return null;
	}

	/// <summary>
	/// Caches all necessary objects and then instantiates everything. This allows objects to be used in-place, instead of having to wait for disk access later on.
	/// </summary>
	public IEnumerator CacheAndBuild(Action a_callback, bool a_doPreload = false)
	{
		List<AISpawner> spawnerQueue = new List<AISpawner>();
		//Need all enemy spawners for all types of combat, including 3d chase
		if (BossBattleManager.Instance == null)
		{
			// Without a boss battle, this relies on a CombatEncounter instance being present.
			CombatEncounter.Data data = CombatEncounter.Instance.GetData();
			spawnerQueue.AddRange(data.EnemySpawners);
			spawnerQueue.AddRange(data.FriendlySpawners);
		}
		else
		{
			//Boss battle - get all its spawners
			spawnerQueue.AddRange(BossBattleManager.Instance.AllSpawners);
		}

		// Spawners must finish loading before Cache resolves their templates.
		yield return StartCoroutine(WaitForSpawnersToLoad(spawnerQueue, a_doPreload));
		yield return null;

		// BuildSliced reads the arrays that Cache fills, so this order is required.
		Cache(spawnerQueue);
		yield return StartCoroutine(BuildSliced());
		yield return null;
		if (a_callback != null) a_callback();
	}

	/// <summary>
	/// Waits until the AI of every template of the spawners has loaded. With a_doPreload the loads
	/// are started here first; otherwise they were started already.
	/// </summary>
	private IEnumerator WaitForSpawnersToLoad(List<AISpawner> a_spawners, bool a_doPreload)
	{
		if (a_doPreload)
		{
			foreach (AISpawner spawner in a_spawners)
			{
				spawner.Preload();
			}
		}

		foreach (AISpawner spawner in a_spawners)
		{
			foreach (AISpawner.Template template in spawner.AllTemplates)
			{
				yield return StartCoroutine(template.Ref.WaitForPreload());
			}
		}
	}

	/// <summary>
	/// Creates a full AI object pool. Prefabs still contain references to their unspawned copies.
	/// </summary>
	public void Cache(List<AISpawner> a_spawners)
	{
		//Have to cache the whole list, cause spawners all go off spawnsets.
		List<AI> ai = new List<AI>();
		List<Model> models = new List<Model>();
		List<BehaviourTree> behaviourTrees = new List<BehaviourTree>();

		foreach (AISpawner spawner in a_spawners)
		{
			ai.AddRange(spawner.AllTemplates.Select(t => t.Ref.ResolveAIPrefab()));

			AISpawnerThief thief = spawner as AISpawnerThief;
			if (thief != null)
			{
				CombatEncounter combat = CombatEncounter.Instance;
				CombatObjectiveThief stealEquipment = combat.GetObjective<CombatObjectiveThief>();
				if (stealEquipment != null)
				{
					// Removes the AI just added for this spawner and caches the thief's equipment
					// model and behaviour tree in its place. The spawner must have added at least
					// one template.
					if (stealEquipment.DevStealEquipment || stealEquipment.StolenEquipmentCard != null)
					{
						//replace equipment as the place panther enters combat
						ai.RemoveAt(ai.Count - 1);
						AI panther = thief.Templates[0].Ref.ResolveAIPrefab();
						Actor panthActor = panther.GetComponent<Actor>();
						ThiefController panthController = panther.GetComponent<ThiefController>();
						models.Add(panthController.EquipmentModelPrefab);
						behaviourTrees.Add(panthActor.BehaviourTreePrefab);
					}
				}
			}
		}

		m_ai = ai.ToArray();

		// Duplicates are kept, so each occurrence of a model or tree gets its own pooled instance.
		foreach (AI aiPrefab in m_ai)
		{
			Controller controller = aiPrefab.GetComponent<Controller>();
			if (controller != null && controller.ModelPrefab != null)
			{
				models.Add(controller.ModelPrefab);
			}

			Actor actor = aiPrefab.GetComponent<Actor>();
			if (actor != null && actor.BehaviourTreePrefab != null)
				behaviourTrees.Add(actor.BehaviourTreePrefab);
		}

		m_models = models.ToArray();
		m_behaviourTrees = behaviourTrees.ToArray();
	}

	/// <summary>
	/// Creates an object pool for all AI associated with spawners.
	/// </summary>
	public void Build()
	{
		// Kill pool if it exists
		while (transform.childCount > 0)
		{
			// Destroy is deferred, so childCount would never drop. DestroyImmediate is needed for
			// this loop to end.
			DestroyImmediate(transform.GetChild(0).gameObject);
		}

		// Sized for all three arrays, filled in the order models, trees, then AI.
		m_objectPairs = new ObjectPair[m_ai.Length + m_models.Length + m_behaviourTrees.Length];
		int index = 0;

		BuildObjectPair(m_models, ref index);
		BuildObjectPair(m_behaviourTrees, ref index);
		BuildObjectPair(m_ai, ref index);
	}

	private void InitObjectPair(ObjectPair a_pair)
	{
		List<UnityEngine.Object> objects;
		// Instances of the same prefab stack in one list, one entry per instance.
		if (!m_objectsByPrefab.TryGetValue(a_pair.Prefab, out objects))
		{
			objects = new List<UnityEngine.Object>();
			m_objectsByPrefab.Add(a_pair.Prefab, objects);
		}

		objects.Add(a_pair.Instance);
	}

	private void BuildObjectPair(Component[] a_objects, ref int a_index)
	{
		// Every instance is created at the player spawn.
		Transform origin = Origin;
		int startIndex = a_index;
		// Create all instances and their prefabs, turn them off and populate the object pairs list.
		foreach (Component prefab in a_objects)
		{
			// Create instance
			Component instance = ObjectUtils.Instantiate(prefab, transform, origin.position, origin.rotation, true);
			
			// Deactivate
			instance.gameObject.SetActive(false);

			//Copy local transform data from prefab to instance - this makes it so children of the instance inherit the same
			//transforms they would from the prefab because direct copies of prefab components are in the world root, not attached to
			//the local position/rotation/scale of the prefab.
			instance.transform.localPosition = prefab.transform.localPosition;
			instance.transform.localRotation = prefab.transform.localRotation;
			instance.transform.localScale = prefab.transform.localScale;

			
			// Arm object pair
			m_objectPairs[a_index++] = new ObjectPair()
			{
				Prefab = prefab,
				Instance = instance
			};
		}

		//Init spawns - if some aren't done in parallel it causes NREs from stuff literally being null cause its like dependency physically isn't done spawning yet.
		if (m_objectsByPrefab != null)
		{
			// Only pairs from this pass are registered, and only after all of them exist.
			for (int i = startIndex; i < a_index; i++)
				InitObjectPair(m_objectPairs[i]);
		}
	}

	public IEnumerator BuildSliced()
	{
		// Kill pool if it exists
		while (transform.childCount > 0)
		{
			DestroyImmediate(transform.GetChild(0).gameObject);
		}

		m_objectPairs = new ObjectPair[m_ai.Length + m_models.Length + m_behaviourTrees.Length];
		mSlicedIndex = 0;

		yield return StartCoroutine(BuildObjectPairSliced(m_models));
		yield return StartCoroutine(BuildObjectPairSliced(m_behaviourTrees));
		yield return StartCoroutine(BuildObjectPairSliced(m_ai));
	}

	IEnumerator BuildObjectPairSliced(Component[] a_objects)
	{
		Transform origin = Origin;
		int startIndex = mSlicedIndex;
		
		// Create all instances and their prefabs, turn them off and populate the object pairs list.
		foreach (Component prefab in a_objects)
		{
			// Create instance
			Component instance = ObjectUtils.Instantiate(prefab, transform, origin.position, origin.rotation, true);
			
			// Deactivate
			instance.gameObject.SetActive(false);
			
			//Copy local transform data from prefab to instance - this makes it so children of the instance inherit the same
			//transforms they would from the prefab because direct copies of prefab components are in the world root, not attached to
			//the local position/rotation/scale of the prefab.
			instance.transform.localPosition = prefab.transform.localPosition;
			instance.transform.localRotation = prefab.transform.localRotation;
			instance.transform.localScale = prefab.transform.localScale;
			
			// Arm object pair
			m_objectPairs[mSlicedIndex++] = new ObjectPair()
			{
				Prefab = prefab,
				Instance = instance
			};
			// One instantiation per frame. For example, 30 objects take 30 frames.
			yield return null;
		}

		//Init spawns - if some aren't done in parallel it causes NREs from stuff literally being null cause its like dependency physically isn't done spawning yet.
		if (m_objectsByPrefab != null)
		{
			for (int i = startIndex; i < mSlicedIndex; i++)
				InitObjectPair(m_objectPairs[i]);
		}
	}
}
