using UnityEngine;

/// <summary>
/// The attack bookkeeping kept on a target for the AIs fighting it. Each frame the AIs are sorted
/// into rings by distance (inner and outer melee rings, and the ranged ring; radii per faction
/// from AIManager), and when the next attack is due one AI of the inner ring is given the melee
/// slot and one of the ranged ring the ranged slot. Only the slot holder attacks (see
/// AIManager.CanCombatantAttack).
/// </summary>
public class AITarget : MonoBehaviour
{
	[SerializeField] private int m_aiAllowedInInnerCircle = 3;
	[SerializeField] private TargetableType m_repels = TargetableType.None;

	private readonly BetterList<AIController> m_ai = new BetterList<AIController>();
	private readonly BetterList<AIController> m_meleeInner = new BetterList<AIController>();
	private readonly BetterList<AIController> m_meleeOuter = new BetterList<AIController>();
	private readonly BetterList<AIController> m_ranged = new BetterList<AIController>();
	private float m_nextMeleeAttackTime;
	private float m_nextRangedAttackTime;

	/// <summary>
	/// Every AI fighting this target (see AIManager.AddCombatant).
	/// </summary>
	public BetterList<AIController> AI { get { return m_ai; } }

	public BetterList<AIController> MeleeInner { get { return m_meleeInner; } }
	public BetterList<AIController> MeleeOuter { get { return m_meleeOuter; } }
	public BetterList<AIController> Ranged { get { return m_ranged; } }

	public int AIAllowedInInnerCircle { get { return m_aiAllowedInInnerCircle; } }

	public Targetable Targetable { get { return GetComponent<Targetable>(); } }

	public AIController MeleeAttacker { get; set; }
	public AIController RangedAttacker { get; set; }
	public AIController LastMeleeAttacker { get; set; }
	public AIController LastRangedAttacker { get; set; }

	/// <summary>
	/// The faction of the last AI to attack; its beat multiplier times the next melee attack.
	/// </summary>
	public CreatureType LastBeatFaction { get; set; }

	/// <summary>
	/// Whether this target keeps the given kind of attacker away.
	/// </summary>
	public bool IsTargetRepellent(TargetableType a_type)
	{
		return (m_repels & a_type) != 0;
	}

	public void OnAIAdded(AIController a_ai)
	{
		// The newcomer takes its ring at once.
		UpdateRings();
	}

	public void OnAIRemoved(AIController a_ai)
	{
		m_meleeInner.Remove(a_ai);
		m_meleeOuter.Remove(a_ai);
		m_ranged.Remove(a_ai);
	}

	/// <summary>
	/// Sets when the next attack may be given out: one beat from now plus a_addedTime. The beat is
	/// the melee beat, scaled for the faction that attacked last, or the ranged attack timing.
	/// </summary>
	public void TriggerNextAttackTime(float a_addedTime, bool a_ranged)
	{
		AIManager manager = AIManager.Instance;
		if (a_ranged)
		{
			float interval = manager != null ? manager.AttackTimingRanged.GetInterval() : 0.0f;
			m_nextRangedAttackTime = Time.time + interval + a_addedTime;
		}
		else
		{
			float interval = manager != null ? manager.BeatData.GetInterval(manager.GetFactionBeatMultiplier(LastBeatFaction)) : 0.0f;
			m_nextMeleeAttackTime = Time.time + interval + a_addedTime;
		}
	}

	/// <summary>
	/// Pushes the next attacks back by a_addedTime, counted from now if they were already due.
	/// </summary>
	public void DelayNextAttackTime(float a_addedTime)
	{
		m_nextMeleeAttackTime = Mathf.Max(m_nextMeleeAttackTime, Time.time) + a_addedTime;
		m_nextRangedAttackTime = Mathf.Max(m_nextRangedAttackTime, Time.time) + a_addedTime;
	}

	/// <summary>
	/// The target got out of the way of the melee attack: the attacker gives up the slot and the
	/// next attack waits a beat.
	/// </summary>
	public void TargetEvaded()
	{
		LastMeleeAttacker = MeleeAttacker;
		MeleeAttacker = null;
		TriggerNextAttackTime(0.0f, false);
	}

	private void Update()
	{
		UpdateRings();

		if (MeleeAttacker == null && Time.time >= m_nextMeleeAttackTime)
		{
			MeleeAttacker = PickAttacker(m_meleeInner, LastMeleeAttacker);
		}

		if (RangedAttacker == null && Time.time >= m_nextRangedAttackTime)
		{
			RangedAttacker = PickAttacker(m_ranged, LastRangedAttacker);
		}
	}

	private void UpdateRings()
	{
		m_meleeInner.Clear();
		m_meleeOuter.Clear();
		m_ranged.Clear();

		Targetable targetable = Targetable;
		AIManager manager = AIManager.Instance;
		if (targetable == null || manager == null)
		{
			return;
		}

		for (int i = 0; i < m_ai.size; i++)
		{
			AIController ai = m_ai[i];
			if (!IsAvailable(ai))
			{
				continue;
			}

			AIManager.AIManagerData data = manager.GetFactionAIData(ai.CreatureType);
			float distance = ai.Targetable.Distance(targetable);
			if (ai.Mode == AIMode.Ranged)
			{
				if (distance <= data.RangedRadius)
				{
					m_ranged.Add(ai);
				}
			}
			else if (distance <= data.InnerRadius && m_meleeInner.size < m_aiAllowedInInnerCircle)
			{
				m_meleeInner.Add(ai);
			}
			else if (distance <= data.OuterRadius)
			{
				m_meleeOuter.Add(ai);
			}
		}
	}

	/// <summary>
	/// The nearest AI of the ring that may attack. The last attacker is passed over while another
	/// one can take the turn.
	/// </summary>
	private AIController PickAttacker(BetterList<AIController> a_ring, AIController a_lastAttacker)
	{
		Targetable targetable = Targetable;
		AIController best = null;
		float bestDistance = float.MaxValue;
		for (int pass = 0; pass < 2 && best == null; pass++)
		{
			for (int i = 0; i < a_ring.size; i++)
			{
				AIController ai = a_ring[i];
				if (!ai.CanAttackTarget || (pass == 0 && ai == a_lastAttacker))
				{
					continue;
				}

				float distance = ai.Targetable.Distance(targetable);
				if (distance < bestDistance)
				{
					best = ai;
					bestDistance = distance;
				}
			}
		}
		return best;
	}

	private static bool IsAvailable(AIController a_ai)
	{
		if (a_ai == null || !a_ai.isActiveAndEnabled || a_ai.Targetable == null)
		{
			return false;
		}

		Destroyable destroyable = a_ai.GetComponent<Destroyable>();
		return destroyable == null || !destroyable.IsDead;
	}
}
