using System;
using System.Collections.Generic;
using RootMotion.Dynamics;
using UnityEngine;

/// <summary>
/// The visible part of a character or prop: its hierarchy of named attach nodes, its animator,
/// the effects playing on it, and its prefab parts (accessories), which it creates at their attach
/// nodes.
///
/// An attach node is a transform of the model's hierarchy found by name; a name that matches no
/// transform gives the model's own transform. A multi attach node is every transform of that
/// name, and a renderer group the renderers on and under them.
/// </summary>
public class Model : MonoBehaviour
{
	public delegate void EffectDelegate(Model a_model, EffectController a_instance);

	/// <summary>
	/// A prefab part of the model, created under the attach node it names.
	/// </summary>
	[Serializable]
	public class PrefabAttach
	{
		public GameObject m_prefab;
		public string m_attachTo;
		/// <summary>
		/// The dynamic-bone collider layer whose colliders act on the part's bone chain.
		/// </summary>
		public int m_dynamicBoneLayer;

		public GameObject Instance { get; set; }
	}

	[SerializeField] private Animator m_animator;
	[SerializeField] private AnimatorProxy m_animatorProxy;
	[SerializeField] private PrefabAttach[] m_prefabAttaches = new PrefabAttach[0];

	private readonly List<EffectInstance> m_effectInstances = new List<EffectInstance>();
	// Attach nodes moved by UpdateAttachNode: the node a name used to give, to the one it gives now.
	private readonly Dictionary<Transform, Transform> m_movedAttachNodes = new Dictionary<Transform, Transform>();

	/// <summary>
	/// Hears every effect controller started on this model.
	/// </summary>
	public EffectDelegate OnEffect { get; set; }

	public Animator Animator
	{
		get
		{
			if (m_animator == null)
			{
				m_animator = GetComponentInChildren<Animator>();
			}
			return m_animator;
		}
	}

	public AnimatorProxy AnimatorProxy
	{
		get
		{
			if (m_animatorProxy == null)
			{
				m_animatorProxy = GetComponentInChildren<AnimatorProxy>();
			}
			return m_animatorProxy;
		}
	}

	public PuppetMaster PuppetMaster
	{
		get { return GetComponentInChildren<PuppetMaster>(); }
	}

	public SkinnedAttachment[] SkinnedAttachments
	{
		get { return GetComponentsInChildren<SkinnedAttachment>(true); }
	}

	#region Creation

	/// <summary>
	/// Makes the model from the prefab under the parent and initialises it for its owner. With an
	/// accessory owner, the accessories are set up for it too.
	/// </summary>
	public static Model Create(Model a_prefab, Transform a_parent, Component a_owner, Component a_accessoryOwner = null)
	{
		Model model = Instantiate(a_prefab, a_parent, false);
		model.Init(a_owner);
		if (a_accessoryOwner != null)
		{
			model.UpdateAccessories(a_accessoryOwner);
		}
		return model;
	}

	/// <summary>
	/// Takes a free model of the prefab from its pool (making one if none is free), places it on
	/// the parent's origin and initialises it. The model goes back to the pool when its object is
	/// deactivated.
	/// </summary>
	public static Model CreateFromPool(Model a_prefab, Transform a_parent, Component a_owner = null)
	{
		Model model = (Model)PoolManager.Instance[a_prefab].Get(a_parent);
		model.Init(a_owner);
		return model;
	}

	/// <summary>
	/// Adds a free model of the prefab to its pool ahead of need.
	/// </summary>
	public static void CreateInPool(Model a_prefab)
	{
		PoolManager.Instance[a_prefab].Preload();
	}

	/// <summary>
	/// Readies the model for its owner: it takes the owner's layer, and its prefab parts not yet
	/// made are created at their attach nodes.
	/// </summary>
	public void Init(Component a_owner)
	{
		foreach (PrefabAttach prefabAttach in m_prefabAttaches)
		{
			if (prefabAttach.m_prefab != null && prefabAttach.Instance == null)
			{
				prefabAttach.Instance = Instantiate(prefabAttach.m_prefab, FindAttachNode(prefabAttach.m_attachTo), false);
			}
		}

		// After the parts are made, so that they take the layer too.
		if (a_owner != null)
		{
			SetLayer(a_owner.gameObject.layer);
		}
	}

	/// <summary>
	/// Brings the prefab parts up to date for the owner: each is made again if it was destroyed,
	/// put back under its attach node (which may have moved) and given the owner's layer.
	/// </summary>
	public void UpdateAccessories(Component a_owner)
	{
		int layer = a_owner.gameObject.layer;
		foreach (PrefabAttach prefabAttach in m_prefabAttaches)
		{
			if (prefabAttach.m_prefab == null)
			{
				continue;
			}

			Transform node = FindAttachNode(prefabAttach.m_attachTo);
			if (prefabAttach.Instance == null)
			{
				prefabAttach.Instance = Instantiate(prefabAttach.m_prefab, node, false);
			}
			else if (prefabAttach.Instance.transform.parent != node)
			{
				prefabAttach.Instance.transform.SetParent(node, false);
			}
			SetLayer(prefabAttach.Instance.transform, layer);
		}
	}

	private void SetLayer(int a_layer)
	{
		SetLayer(transform, a_layer);
	}

	private static void SetLayer(Transform a_root, int a_layer)
	{
		foreach (Transform child in a_root.GetComponentsInChildren<Transform>(true))
		{
			child.gameObject.layer = a_layer;
		}
	}

	#endregion

	#region Attach nodes

	public Transform FindAttachNode(string a_name)
	{
		if (!string.IsNullOrEmpty(a_name))
		{
			foreach (Transform node in GetComponentsInChildren<Transform>(true))
			{
				if (node != transform && node.name == a_name)
				{
					return Moved(node);
				}
			}
		}
		return transform;
	}

	/// <summary>
	/// Every transform of that name, or null when there is none.
	/// </summary>
	public Transform[] FindMultiAttachNode(string a_name)
	{
		List<Transform> nodes = new List<Transform>();
		if (!string.IsNullOrEmpty(a_name))
		{
			foreach (Transform node in GetComponentsInChildren<Transform>(true))
			{
				if (node != transform && node.name == a_name)
				{
					nodes.Add(Moved(node));
				}
			}
		}
		return nodes.Count > 0 ? nodes.ToArray() : null;
	}

	/// <summary>
	/// The renderers on and under the multi attach node of that name; none when there is no such
	/// node.
	/// </summary>
	public IList<Renderer> FindRendererGroupRenderers(string a_name)
	{
		List<Renderer> renderers = new List<Renderer>();
		Transform[] nodes = FindMultiAttachNode(a_name);
		if (nodes != null)
		{
			foreach (Transform node in nodes)
			{
				renderers.AddRange(node.GetComponentsInChildren<Renderer>(true));
			}
		}
		return renderers;
	}

	/// <summary>
	/// From now on, what attached to a_source attaches to a_target.
	/// </summary>
	public void UpdateAttachNode(Transform a_source, Transform a_target)
	{
		foreach (Transform key in new List<Transform>(m_movedAttachNodes.Keys))
		{
			if (m_movedAttachNodes[key] == a_source)
			{
				m_movedAttachNodes[key] = a_target;
			}
		}
		m_movedAttachNodes[a_source] = a_target;
	}

	private Transform Moved(Transform a_node)
	{
		Transform target;
		return m_movedAttachNodes.TryGetValue(a_node, out target) && target != null ? target : a_node;
	}

	#endregion

	#region Effects

	public void Add(EffectInstance a_effectInstance)
	{
		m_effectInstances.Add(a_effectInstance);
	}

	public void Remove(EffectInstance a_effectInstance)
	{
		m_effectInstances.Remove(a_effectInstance);
	}

	/// <summary>
	/// The tracked instance of the effect playing on this model, or null.
	/// </summary>
	public EffectInstance GetEffectInstance(Effect a_effect)
	{
		foreach (EffectInstance effectInstance in m_effectInstances)
		{
			if (effectInstance.SourceEffect == a_effect)
			{
				return effectInstance;
			}
		}
		return null;
	}

	/// <summary>
	/// Destroys every effect playing on or under the model and forgets them.
	/// </summary>
	public void DestroyChildEffects()
	{
		foreach (EffectInstance effectInstance in m_effectInstances)
		{
			effectInstance.RemoveAll(true);
		}
		m_effectInstances.Clear();

		foreach (EffectController effectController in GetComponentsInChildren<EffectController>(true))
		{
			Destroy(effectController.gameObject);
		}
	}

	#endregion
}
