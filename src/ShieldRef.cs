using UnityEngine;

public class ShieldRef : DefenceEquipmentRef
{
	[SerializeField]
	[AssetBundleLink(typeof(Shield), "eq/shield/{0}", true)]
	private string m_shield;

	public override Equipment.EquipmentType Type => Equipment.EquipmentType.Shield;

	public override string EquipmentPrefabPath => m_shield;

	/// <summary>
	/// Reads the live player singleton, so Player.Instance must exist whenever this is read.
	/// </summary>
	public override PlayerDefenceStat Stat => Player.Instance.GetDefenceStat(DefenceType.Shield);
}
