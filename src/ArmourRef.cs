using UnityEngine;

public class ArmourRef : DefenceEquipmentRef
{
	[SerializeField]
	[AssetBundleLink(typeof(Armour), "eq/armour/{0}", true)]
	private string m_armour;

	[SerializeField]
	private ArmourCategory m_category;

	public override Equipment.EquipmentType Type => Equipment.EquipmentType.Armour;

	public override string EquipmentPrefabPath => m_armour;

	/// <summary>
	/// Reads the live player singleton, so Player.Instance must exist whenever this is read.
	/// </summary>
	public override PlayerDefenceStat Stat => Player.Instance.GetDefenceStat(DefenceType.Armour);

	public ArmourCategory Category => m_category;
}
