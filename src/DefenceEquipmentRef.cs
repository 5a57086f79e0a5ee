using UnityEngine;

/// <summary>
/// Equipment that adds to the player's defence: its defence value, and the player's defence stat
/// for its kind of equipment.
/// </summary>
public abstract class DefenceEquipmentRef : EquipmentRef
{
	[SerializeField]
	private float m_defenceValue;

	public float DefenceValue
	{
		get { return m_defenceValue; }
	}

	public abstract PlayerDefenceStat Stat { get; }
}
