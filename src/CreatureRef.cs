using UnityEngine;

/// <summary>
/// A kind of creature, as an asset: its faction, its name and the icons of its card suit.
/// </summary>
public class CreatureRef : MonoBehaviour, IAsset
{
	[SerializeField] private string m_assetId;
	[SerializeField] private string m_assetGuid;
	[SerializeField] private CreatureType m_creatureType;
	[SerializeField] private StringLink m_label = new StringLink();
	[SerializeField] private string m_icon;
	[SerializeField] private string m_suitIcon;

	public CreatureType CreatureType { get { return m_creatureType; } }
	public StringLink Label { get { return m_label; } }
	public string Icon { get { return m_icon; } }
	public string SuitIcon { get { return m_suitIcon; } }

	public string AssetId
	{
		get { return m_assetId; }
		set { m_assetId = value; }
	}

	public string AssetGuid { get { return m_assetGuid; } }
}
