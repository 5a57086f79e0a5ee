using System;

/// <summary>
/// The shield the player wears, made from the prefab that its ShieldRef names.
/// </summary>
public class Shield : Equipment
{
	/// <summary>
	/// The worn shield in the player's inventory: the ref of its prefab and the card it came
	/// from. Field names are the save format.
	/// </summary>
	[Serializable]
	public class Data
	{
		public ShieldRef Prefab;
		public EquipmentCard Card;
	}
}
