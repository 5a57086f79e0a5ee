using UnityEngine;

public class ArtifactRef : EquipmentRef
{
	[SerializeField]
	[AssetBundleLink(typeof(Artifact), "eq/artifact/{0}", true)]
	private string m_artifact;

	/// <summary>
	/// The uses the artifact starts with; -1 means it never runs out.
	/// </summary>
	[SerializeField]
	private int m_quantity;

	public override Equipment.EquipmentType Type => Equipment.EquipmentType.Artifact;

	public override string EquipmentPrefabPath => m_artifact;

	public int Quantity => m_quantity;
}
