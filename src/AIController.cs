using UnityEngine;

/// <summary>
/// The controller of an AI combatant: its faction, mode and power, and the target it fights.
/// While it may attack, it keeps the nearest living enemy it can see as its target and is listed
/// with that target's attack bookkeeping (AIManager).
/// </summary>
public class AIController : Controller
{
	[SerializeField] private CreatureType m_creatureType;
	[SerializeField] private AIMode m_mode = AIMode.Melee;
	[SerializeField] private int m_power = 1;
	[SerializeField] private float m_aiScale = 1.0f;
	[SerializeField] private bool m_politeCombat = true;
	[SerializeField] private ModifiableFloat m_attackSpeed = 1.0f;
	[SerializeField] private float m_sightRadius = 30.0f;
	[SerializeField] private float m_gloryCameraDurationOverride;

	private Targetable m_target;
	private bool m_canAttackTarget = true;

	public CreatureType CreatureType { get { return m_creatureType; } }

	public AIMode Mode
	{
		get { return m_mode; }
		set { m_mode = value; }
	}

	/// <summary>
	/// The power level of the AI.
	/// </summary>
	public int Power { get { return m_power; } }

	/// <summary>
	/// How much this AI weighs in its team's combat power (see AIManager): its power level.
	/// </summary>
	public float AIPower { get { return m_power; } }

	/// <summary>
	/// The size of the AI; reaches scale with it.
	/// </summary>
	public float AIScale { get { return m_aiScale; } }

	/// <summary>
	/// A polite AI waits for its turn in the attack slots of its target.
	/// </summary>
	public bool PoliteCombat { get { return m_politeCombat; } }

	/// <summary>
	/// Above zero while the AI shrugs off hits; several sources may count it up at once.
	/// </summary>
	public int IgnoreHits { get; set; }

	/// <summary>
	/// How long the glory camera dwells on this AI when it is the last to fall; null for the camera's
	/// own duration.
	/// </summary>
	public float? GloryCameraDurationOverride
	{
		get
		{
			if (m_gloryCameraDurationOverride > 0.0f)
			{
				return m_gloryCameraDurationOverride;
			}
			return null;
		}
	}

	public Targetable Targetable { get { return GetComponent<Targetable>(); } }

	public Targetable Target { get { return m_target; } }

	/// <summary>
	/// Cleared, the AI lets go of its target and takes no new one.
	/// </summary>
	public bool CanAttackTarget
	{
		get { return m_canAttackTarget; }
		set
		{
			m_canAttackTarget = value;
			if (!m_canAttackTarget)
			{
				SetTarget(null);
			}
		}
	}

	public float CalculateAttackSpeed()
	{
		return m_attackSpeed;
	}

	/// <summary>
	/// Moves the AI at once. With an anchor, the position and rotation are taken relative to it.
	/// </summary>
	public void Teleport(Transform a_anchor, Vector3 a_position, Quaternion a_rotation)
	{
		if (a_anchor != null)
		{
			a_position = a_anchor.TransformPoint(a_position);
			a_rotation = a_anchor.rotation * a_rotation;
		}

		transform.position = a_position;
		transform.rotation = a_rotation;
	}

	protected override void Update()
	{
		base.Update();

		Targetable targetable = Targetable;
		if (targetable == null || CombatManager.Instance == null)
		{
			return;
		}

		Destroyable destroyable = GetComponent<Destroyable>();
		if (!m_canAttackTarget || (destroyable != null && destroyable.IsDead))
		{
			SetTarget(null);
			return;
		}

		if (m_target == null || !targetable.CanAttack(m_target))
		{
			SetTarget(FindTarget(targetable));
		}
	}

	private void OnDisable()
	{
		SetTarget(null);
	}

	/// <summary>
	/// An enemy that this AI just hurt becomes its target when it has none.
	/// </summary>
	public override void Damaged(Destroyable.Damage a_damage, Destroyable a_destroyable)
	{
		base.Damaged(a_damage, a_destroyable);

		if (m_target == null && m_canAttackTarget)
		{
			Targetable victim = a_destroyable.GetComponent<Targetable>();
			Targetable targetable = Targetable;
			if (victim != null && targetable != null && targetable.CanAttack(victim))
			{
				SetTarget(victim);
			}
		}
	}

	/// <summary>
	/// A target this AI killed is let go.
	/// </summary>
	public override void Killed(ICombatEffectContainer a_container, Destroyable a_destroyable)
	{
		base.Killed(a_container, a_destroyable);

		if (m_target != null && m_target.gameObject == a_destroyable.gameObject)
		{
			SetTarget(null);
		}
	}

	private Targetable FindTarget(Targetable a_targetable)
	{
		Targetable best = null;
		float bestDistanceSq = m_sightRadius * m_sightRadius;
		Vector3 position = a_targetable.AimTransform.position;
		BetterList<Targetable> targets = a_targetable.EnumerateAll(a_targetable.GetEnemyTeams());
		for (int i = 0; i < targets.size; i++)
		{
			Targetable target = targets[i];
			if (target.IgnoreTargeting || !a_targetable.CanAttack(target))
			{
				continue;
			}

			float distanceSq = Targetable.DistanceSq(target, position);
			if (distanceSq <= bestDistanceSq && a_targetable.LOS(target))
			{
				best = target;
				bestDistanceSq = distanceSq;
			}
		}
		return best;
	}

	private void SetTarget(Targetable a_target)
	{
		if (m_target == a_target)
		{
			return;
		}

		if (m_target != null && AIManager.Instance != null)
		{
			AIManager.Instance.RemoveCombatant(m_target, this);
		}

		m_target = a_target;

		if (m_target != null && AIManager.Instance != null)
		{
			AIManager.Instance.AddCombatant(m_target, this);
		}
	}
}
