using UnityEngine;

public class RingRef : DefenceEquipmentRef
{
	[SerializeField]
	[AssetBundleLink(typeof(Ring), "eq/ring/{0}", true)]
	private string m_ring;

	public override Equipment.EquipmentType Type => Equipment.EquipmentType.Ring;

	public override string EquipmentPrefabPath => m_ring;

	/// <summary>
	/// Reads the live player singleton, so Player.Instance must exist whenever this is read.
	/// </summary>
	public override PlayerDefenceStat Stat => Player.Instance.GetDefenceStat(DefenceType.Rings);
}
