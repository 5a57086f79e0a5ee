using System;

/// <summary>
/// What the player did in the current fight: kills, damage dealt and taken, and the poison stacks
/// picked up. Attached, it listens to every Destroyable; Save hands out the totals.
/// </summary>
public class CombatStats
{
	[Serializable]
	public class Data
	{
		public int Kills;
		public float DamageDealt;
		public float DamageTaken;
		public int NumPoisonStacks;
	}

	private static CombatStats s_instance;

	private Data m_data = new Data();
	private bool m_attached;

	public static CombatStats Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new CombatStats();
			}
			return s_instance;
		}
	}

	/// <summary>
	/// Poison stacks picked up in this fight; they carry over to the player afterwards.
	/// </summary>
	public int NumPoisonStacks { get { return m_data.NumPoisonStacks; } }

	/// <summary>
	/// Starts the totals afresh.
	/// </summary>
	public void Init()
	{
		m_data = new Data();
	}

	public void Attach()
	{
		if (!m_attached)
		{
			m_attached = true;
			Destroyable.OnDestroyableDamaged += OnDestroyableDamaged;
			Destroyable.OnDestroyableDestroyed += OnDestroyableDestroyed;
		}
	}

	public void Detatch()
	{
		if (m_attached)
		{
			m_attached = false;
			Destroyable.OnDestroyableDamaged -= OnDestroyableDamaged;
			Destroyable.OnDestroyableDestroyed -= OnDestroyableDestroyed;
		}
	}

	/// <summary>
	/// A copy of the totals so far.
	/// </summary>
	public Data Save()
	{
		return new Data
		{
			Kills = m_data.Kills,
			DamageDealt = m_data.DamageDealt,
			DamageTaken = m_data.DamageTaken,
			NumPoisonStacks = m_data.NumPoisonStacks,
		};
	}

	public void AddPoisonStacks(int a_stacks)
	{
		m_data.NumPoisonStacks += a_stacks;
	}

	private static Targetable PlayerTargetable
	{
		get { return PlayerController.Instance != null ? PlayerController.Instance.Targetable : null; }
	}

	private void OnDestroyableDamaged(Destroyable a_destroyable, Destroyable.Damage a_damage, bool a_kill)
	{
		Targetable player = PlayerTargetable;
		if (player == null)
		{
			return;
		}

		if (a_destroyable.gameObject == player.gameObject)
		{
			m_data.DamageTaken += a_damage.Amount;
		}
		else if (a_damage.Container != null && a_damage.Container.Source == player)
		{
			m_data.DamageDealt += a_damage.Amount;
		}
	}

	private void OnDestroyableDestroyed(Destroyable a_destroyable, ICombatEffectContainer a_container)
	{
		Targetable player = PlayerTargetable;
		if (player != null && a_container != null && a_container.Source == player && a_destroyable.gameObject != player.gameObject)
		{
			m_data.Kills++;
		}
	}
}
