using System;

namespace Fentera.Data
{
	/// <summary>
	/// One stat of one equipment card: the card's id, the stat and its count. The profile keeps a
	/// list of these.
	/// </summary>
	[Serializable]
	public class EquipmentData
	{
		public string Id;

		public EquipmentCard.EquipmentStatType Type;

		public int Count;
	}
}
