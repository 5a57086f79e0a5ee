using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The body of a combatant, player or AI: its model and animator, its effect set, its armour
/// pieces and what last hit it. Its Destroyable reports to it the damage and kills it dealt.
/// </summary>
public class Controller : MonoBehaviour
{
	/// <summary>
	/// How a controller can lie prone. A locked prone body cannot be taken as a prone target.
	/// </summary>
	public struct ProneState
	{
		public bool Locked;
	}

	[SerializeField] private Model m_modelPrefab;
	[SerializeField] private EffectSet m_effectSet;
	[SerializeField] private bool m_animateDeath = true;
	[SerializeField] private float m_finisherHideRenderersTime;
	[SerializeField] private bool m_canBeProne;
	[SerializeField] private bool m_proneLocked;
	[SerializeField] private float m_proneTargetScoreOffset;
	[SerializeField] private GameObject[] m_indicators = new GameObject[0];

	private Model m_model;
	private readonly List<Destroyable> m_armor = new List<Destroyable>();
	private Hit m_lastHitBy;
	private Vector3 m_lastHitByDirection;
	private float m_lastHitByTime = float.MinValue;
	private bool m_isProne;

	public Model ModelPrefab { get { return m_modelPrefab; } }

	public Model Model { get { return m_model; } }

	public AnimatorProxy Animator { get { return m_model != null ? m_model.AnimatorProxy : null; } }

	public EffectSet EffectSet { get { return m_effectSet; } }

	/// <summary>
	/// Whether death plays an animation; otherwise the body goes straight to its ragdoll.
	/// </summary>
	public bool AnimateDeath { get { return m_animateDeath; } }

	/// <summary>
	/// After a finisher, the body's renderers are hidden this long after death; zero keeps the
	/// usual timing.
	/// </summary>
	public float FinisherHideRenderersTime { get { return m_finisherHideRenderersTime; } }

	/// <summary>
	/// The armour pieces still standing. Each is a Destroyable under the controller; it drops out of
	/// the list when destroyed.
	/// </summary>
	public List<Destroyable> Armor { get { return m_armor; } }

	/// <summary>
	/// Set while the controller holds a block.
	/// </summary>
	public bool Blocking { get; set; }

	/// <summary>
	/// Null when the controller can never lie prone.
	/// </summary>
	public ProneState? Prone
	{
		get
		{
			if (!m_canBeProne)
			{
				return null;
			}
			return new ProneState { Locked = m_proneLocked };
		}
	}

	/// <summary>
	/// Added to this controller's score as a prone target; lower scores are picked first.
	/// </summary>
	public float ProneTargetScoreOffset { get { return m_proneTargetScoreOffset; } }

	/// <summary>
	/// Wraith drain stacks on this controller (see the WraithDrain stat of CombatEffect).
	/// </summary>
	public int WraithDrain { get; set; }

	public Hit LastHitBy { get { return m_lastHitBy; } }

	public Vector3 LastHitByDirection { get { return m_lastHitByDirection; } }

	public float LastHitByTime { get { return m_lastHitByTime; } }

	protected virtual void Awake()
	{
		if (m_effectSet != null)
		{
			m_effectSet.Init();
		}

		if (m_modelPrefab != null)
		{
			m_model = CreateModel(m_modelPrefab);
		}
		else
		{
			m_model = GetComponentInChildren<Model>();
		}

		Destroyable own = GetComponent<Destroyable>();
		foreach (Destroyable piece in GetComponentsInChildren<Destroyable>(true))
		{
			if (piece != own)
			{
				m_armor.Add(piece);
				piece.OnDestroyed += OnArmorDestroyed;
			}
		}
	}

	protected virtual void Update()
	{
		// Remembered while alive, so a death can still tell that the body was already down.
		Destroyable destroyable = GetComponent<Destroyable>();
		Actor actor = GetComponent<Actor>();
		if (actor != null && (destroyable == null || !destroyable.IsDead))
		{
			m_isProne = TargetUtils.IsTargetProne(actor);
		}
	}

	/// <summary>
	/// Swaps the model for one made from another prefab.
	/// </summary>
	public void ReplaceModel(Model a_prefab)
	{
		if (m_model != null)
		{
			Destroy(m_model.gameObject);
		}
		m_model = CreateModel(a_prefab);
	}

	private Model CreateModel(Model a_prefab)
	{
		// A copy made ahead of time by the level pool is used when there is one.
		Model pooled = LevelPool.Instance != null ? LevelPool.Instance.Get(a_prefab) : null;
		if (pooled == null)
		{
			return Model.Create(a_prefab, transform, this);
		}

		pooled.transform.SetParent(transform, false);
		pooled.gameObject.SetActive(true);
		pooled.Init(this);
		return pooled;
	}

	public bool IsProne()
	{
		return m_isProne;
	}

	/// <summary>
	/// True while the running action is a hit reaction that stuns.
	/// </summary>
	public bool IsStunned()
	{
		Actor actor = GetComponent<Actor>();
		if (actor == null)
		{
			return false;
		}

		ActionHit hit = actor.GetRunningAction<ActionHit>();
		return hit != null && hit.IsStun;
	}

	public virtual void SetIndicatorsVisible(bool a_visible)
	{
		for (int i = 0; i < m_indicators.Length; i++)
		{
			if (m_indicators[i] != null)
			{
				m_indicators[i].SetActive(a_visible);
			}
		}
	}

	/// <summary>
	/// Records a hit that landed on this controller.
	/// </summary>
	public void RecordHit(Hit a_hit)
	{
		m_lastHitBy = a_hit;
		m_lastHitByDirection = a_hit.Direction;
		m_lastHitByTime = Time.time;
	}

	/// <summary>
	/// Called when an effect of this controller damaged a Destroyable.
	/// </summary>
	public virtual void Damaged(Destroyable.Damage a_damage, Destroyable a_destroyable)
	{
	}

	/// <summary>
	/// Called when an effect of this controller killed a Destroyable.
	/// </summary>
	public virtual void Killed(ICombatEffectContainer a_container, Destroyable a_destroyable)
	{
	}

	private void OnArmorDestroyed(Destroyable a_destroyable, ICombatEffectContainer a_container)
	{
		a_destroyable.OnDestroyed -= OnArmorDestroyed;
		m_armor.Remove(a_destroyable);
	}
}
