using UnityEngine;

public class WeaponRef : EquipmentRef
{
	[SerializeField]
	[AssetBundleLink(typeof(Weapon), "eq/weapon/{0}", true)]
	private string m_weapon;

	[SerializeField]
	private float m_damage;

	[SerializeField]
	private float m_speed;

	[SerializeField]
	private Handedness m_handedness;

	public override Equipment.EquipmentType Type => Equipment.EquipmentType.Weapon;

	/// <summary>
	/// The stored m_weapon string is returned as it is, as the prefab path.
	/// </summary>
	public override string EquipmentPrefabPath => m_weapon;

	public float Damage => m_damage;

	public float Speed => m_speed;

	public Handedness Handedness => m_handedness;
}
