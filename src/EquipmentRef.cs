using UnityEngine;

/// <summary>
/// The authored description of one piece of equipment, on the prefab that an equipment card
/// names: its type, the asset bundle link of the equipment prefab that the player wears, and the
/// showcase played when it is shown off at the start of a combat.
/// </summary>
public abstract class EquipmentRef : MonoBehaviour
{
	[SerializeField]
	private bool m_skipIntro;

	[SerializeField]
	[AssetBundleLink(typeof(ShowCaseDefinition), "showcases", false)]
	private string m_intro;

	public abstract Equipment.EquipmentType Type { get; }

	public abstract string EquipmentPrefabPath { get; }

	/// <summary>
	/// True when the equipment is never shown off at the start of a combat.
	/// </summary>
	public bool SkipIntro
	{
		get { return m_skipIntro; }
	}

	/// <summary>
	/// The equipment's own showcase, loaded on every call; null when it has none.
	/// </summary>
	public ShowCaseDefinition ResolveIntro()
	{
		return AssetBundleLinkAttribute.Resolve<ShowCaseDefinition>(m_intro);
	}

	/// <summary>
	/// Loads the equipment prefab (a GameObject holding the Equipment) from its bundle.
	/// </summary>
	public AssetBundleLoadAssetOperation ResolveEquipmentPrefabAsync()
	{
		return AssetBundleManager.Instance.LoadAssetAsync<GameObject>(EquipmentPrefabPath);
	}

	/// <summary>
	/// Loads the equipment prefab now, on every call, and returns its Equipment.
	/// </summary>
	public Equipment ResolveEquipmentPrefab()
	{
		GameObject go = AssetBundleManager.Instance.LoadAsset<GameObject>(EquipmentPrefabPath);
		return go.GetComponent<Equipment>();
	}
}
