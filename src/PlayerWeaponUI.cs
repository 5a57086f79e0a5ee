using UnityEngine;

/// <summary>
/// The player's weapon panel in a fight: the attacks the equipped weapon's ability takes to charge
/// (its card's AbilityAttackCounter, which card effects may change).
/// </summary>
public class PlayerWeaponUI : MonoBehaviour
{
	[SerializeField] private UILabel m_counter;

	private EquipmentCard m_card;

	public static PlayerWeaponUI Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void Update()
	{
		Refresh();
	}

	/// <summary>
	/// Binds the panel to the weapon the player controller made for the boss battle's wave, whose
	/// card may differ from the last one. No weapon leaves the panel empty.
	/// </summary>
	public void BossInit()
	{
		Weapon weapon = PlayerController.Instance.Inventory.Weapon;
		m_card = weapon != null ? weapon.Card : null;
		Refresh();
	}

	private void Refresh()
	{
		m_counter.text = m_card != null ? m_card.AbilityAttackCounter.ToString() : string.Empty;
	}
}
