using System;

/// <summary>
/// The weapon the player wears, made from the prefab that its WeaponRef names.
/// </summary>
public class Weapon : Equipment
{
	/// <summary>
	/// The worn weapon in the player's inventory: the ref of its prefab and the card it came
	/// from. Field names are the save format.
	/// </summary>
	[Serializable]
	public class Data
	{
		public WeaponRef Prefab;
		public EquipmentCard Card;
	}
}
