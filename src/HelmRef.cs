/// <summary>
/// Points at a helm asset through an asset bundle link, and reports the helm equipment type, that
/// asset path and the player's helm defence stat.
/// </summary>
public class HelmRef : DefenceEquipmentRef
{
	[UnityEngine.SerializeField]
	[AssetBundleLink(typeof(Helm), "eq/helm/{0}", true)]
	private string m_helm;

	/// <summary>
	/// Stays -1 unless a value is set on the serialized asset.
	/// </summary>
	[UnityEngine.SerializeField]
	private float m_bashStunAccumulativeMultiplier = -1f;

	public override Equipment.EquipmentType Type => Equipment.EquipmentType.Helm;

	public override string EquipmentPrefabPath => m_helm;

	/// <summary>
	/// Reads the player singleton, so Player.Instance must be set before this is read.
	/// </summary>
	public override PlayerDefenceStat Stat => Player.Instance.DefenceHelm;

	public float BashStunAccumulativeMultiplier => m_bashStunAccumulativeMultiplier;
}
