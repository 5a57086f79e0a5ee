using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps one pool of instances per prefab. An instance is free again as soon as its object is
/// deactivated; Get hands out a free one, active, or makes a new one when there is none.
/// </summary>
public class PoolManager : MonoBehaviour
{
	/// <summary>
	/// The instances made from one prefab.
	/// </summary>
	public class Pool
	{
		private readonly Component m_prefab;
		private readonly Transform m_root;
		private readonly List<Component> m_instances = new List<Component>();

		public Pool(Component a_prefab, Transform a_root)
		{
			m_prefab = a_prefab;
			m_root = a_root;
		}

		/// <summary>
		/// A free instance at the root of the scene, in the prefab's pose.
		/// </summary>
		public Component Get()
		{
			Component instance = Take();
			instance.transform.SetParent(null, false);
			instance.transform.localPosition = m_prefab.transform.localPosition;
			instance.transform.localRotation = m_prefab.transform.localRotation;
			return Activate(instance);
		}

		/// <summary>
		/// A free instance placed on the parent's origin.
		/// </summary>
		public Component Get(Transform a_parent)
		{
			Component instance = Take();
			instance.transform.SetParent(a_parent, false);
			instance.transform.localPosition = Vector3.zero;
			instance.transform.localRotation = Quaternion.identity;
			return Activate(instance);
		}

		/// <summary>
		/// A free instance at the root of the scene, at the world pose given.
		/// </summary>
		public Component Get(Vector3 a_position, Quaternion a_rotation)
		{
			Component instance = Take();
			instance.transform.SetParent(null, false);
			instance.transform.position = a_position;
			instance.transform.rotation = a_rotation;
			return Activate(instance);
		}

		/// <summary>
		/// Makes a free instance ahead of need.
		/// </summary>
		public void Preload()
		{
			Component instance = Make();
			instance.gameObject.SetActive(false);
			m_instances.Add(instance);
		}

		private Component Take()
		{
			// Instances destroyed along with their parents are forgotten.
			m_instances.RemoveAll(i => i == null);

			foreach (Component instance in m_instances)
			{
				if (!instance.gameObject.activeSelf)
				{
					return instance;
				}
			}

			Component made = Make();
			m_instances.Add(made);
			return made;
		}

		private Component Make()
		{
			return Instantiate(m_prefab, m_root, false);
		}

		private static Component Activate(Component a_instance)
		{
			a_instance.gameObject.SetActive(true);
			return a_instance;
		}
	}

	private static PoolManager m_instance;

	private readonly Dictionary<Component, Pool> m_pools = new Dictionary<Component, Pool>();

	/// <summary>
	/// Made on first use and kept across scene loads.
	/// </summary>
	public static PoolManager Instance
	{
		get
		{
			if (m_instance == null)
			{
				new GameObject("PoolManager").AddComponent<PoolManager>();
			}
			return m_instance;
		}
	}

	/// <summary>
	/// The pool of the prefab, made on first use.
	/// </summary>
	public Pool this[Component a_prefab]
	{
		get
		{
			Pool pool;
			if (!m_pools.TryGetValue(a_prefab, out pool))
			{
				pool = new Pool(a_prefab, transform);
				m_pools.Add(a_prefab, pool);
			}
			return pool;
		}
	}

	private void Awake()
	{
		m_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void OnDestroy()
	{
		if (m_instance == this)
		{
			m_instance = null;
		}
	}
}
