using UnityEngine;

/// <summary>
/// The player's combatant: its controller plus the equipment, modifiers, rule changes and
/// utilities made for the fight, and the combat moves of its current stance (PlayerCombat). Its
/// health is the player's health stat: damage and heals on its Destroyable go to the stat, and the
/// stat's changes come back to the Destroyable.
/// </summary>
public class PlayerController : Controller
{
	/// <summary>
	/// The combat moves prefab for one stance.
	/// </summary>
	[System.Serializable]
	public class PlayerCombatPrefab
	{
		public Handedness Handedness;
		public PlayerCombat Prefab;
	}

	[SerializeField] private PlayerCombatPrefab[] m_playerCombatPrefabs = new PlayerCombatPrefab[0];

	private static PlayerController m_instance;

	private PlayerCombat m_combat;

	public static PlayerController Instance { get { return m_instance; } }

	/// <summary>
	/// The combat moves in use; null until one is set through ReplacePlayerCombat or found on the
	/// player.
	/// </summary>
	public PlayerCombat Combat { get { return m_combat; } }

	public Inventory Inventory { get { return GetComponent<Inventory>(); } }
	public Modifiers Modifiers { get { return GetComponent<Modifiers>(); } }
	public RuleChanges RuleChanges { get { return GetComponent<RuleChanges>(); } }
	public Utilities Utilities { get { return GetComponent<Utilities>(); } }
	public Targetable Targetable { get { return GetComponent<Targetable>(); } }

	protected override void Awake()
	{
		m_instance = this;
		base.Awake();
		m_combat = GetComponentInChildren<PlayerCombat>();

		Destroyable destroyable = GetComponent<Destroyable>();
		Player player = Player.Instance;
		if (destroyable != null && player != null)
		{
			// Set before the Destroyable starts, so that it starts from the player's health.
			destroyable.MaxHealth = new ModifiableFloat((float)player.MaxHealth.Get());
			destroyable.CurrentHealth = player.Health.Get();
			destroyable.OnDamaged += OnDamaged;
			destroyable.OnHealed += OnHealed;
			player.Health.OnUpdated += destroyable.UpdateHealthFromPlayer;
		}
	}

	private void OnDestroy()
	{
		Destroyable destroyable = GetComponent<Destroyable>();
		if (destroyable != null && Player.Instance != null)
		{
			Player.Instance.Health.OnUpdated -= destroyable.UpdateHealthFromPlayer;
		}

		if (m_instance == this)
		{
			m_instance = null;
		}
	}

	/// <summary>
	/// The player's health stat takes the health left after the damage.
	/// </summary>
	private void OnDamaged(Destroyable a_destroyable, Destroyable.Damage a_damage)
	{
		Player.Instance.Health.Set(a_destroyable.CurrentHealth);
	}

	private void OnHealed(Destroyable a_destroyable, Destroyable.Heal a_heal)
	{
		Player.Instance.Health.Set(a_destroyable.CurrentHealth);
	}

	/// <summary>
	/// A blow of the player that dealt damage counts in the combo of the moves in use.
	/// </summary>
	public override void Damaged(Destroyable.Damage a_damage, Destroyable a_destroyable)
	{
		base.Damaged(a_damage, a_destroyable);

		if (m_combat != null && a_damage.Amount > 0.0f)
		{
			m_combat.OnDamageDealt();
		}
	}

	/// <summary>
	/// The combat moves prefab for the stance; null when there is none for it.
	/// </summary>
	public PlayerCombat GetPlayerCombatPrefab(Handedness a_handedness)
	{
		for (int i = 0; i < m_playerCombatPrefabs.Length; i++)
		{
			if (m_playerCombatPrefabs[i].Handedness == a_handedness)
			{
				return m_playerCombatPrefabs[i].Prefab;
			}
		}
		return null;
	}

	/// <summary>
	/// Switches to other combat moves, for a new stance. The old ones are put away, not destroyed,
	/// so they can be switched back to.
	/// </summary>
	public void ReplacePlayerCombat(PlayerCombat a_combat)
	{
		if (m_combat == a_combat)
		{
			return;
		}

		if (m_combat != null)
		{
			m_combat.ResetAttack(true, true);
			m_combat.gameObject.SetActive(false);
		}

		m_combat = a_combat;

		if (m_combat != null)
		{
			m_combat.transform.SetParent(transform, false);
			m_combat.gameObject.SetActive(true);
		}
	}
}
