using UnityEngine;

/// <summary>
/// The player's bash panel in a fight: the attacks between two uses of the equipped shield's bash
/// (its card's BashCounter, which card effects may change).
/// </summary>
public class PlayerBashUI : MonoBehaviour
{
	[SerializeField] private UILabel m_counter;

	private EquipmentCard m_card;

	public static PlayerBashUI Instance { get; private set; }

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
	/// Binds the panel to the shield the player controller holds for the boss battle's wave, whose
	/// card may differ from the last one. No shield leaves the panel empty.
	/// </summary>
	public void BossInit()
	{
		Shield shield = PlayerController.Instance.Inventory.Shield;
		m_card = shield != null ? shield.Card : null;
		Refresh();
	}

	private void Refresh()
	{
		m_counter.text = m_card != null ? m_card.BashCounter.ToString() : string.Empty;
	}
}
