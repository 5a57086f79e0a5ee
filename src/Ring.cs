using System;

/// <summary>
/// A ring the player wears, made from the prefab that its RingRef names.
/// </summary>
public class Ring : Equipment
{
	/// <summary>
	/// A worn ring in the player's inventory: the ref of its prefab and the card it came
	/// from. Field names are the save format.
	/// </summary>
	[Serializable]
	public class Data
	{
		public RingRef Prefab;
		public EquipmentCard Card;
	}
}
