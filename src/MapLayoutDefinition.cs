using Fentera.Data;
using UnityEngine;

/// <summary>
/// An authored map layout, kept as an asset: its data is the layout a dungeon level is built from.
/// </summary>
public class MapLayoutDefinition : MonoBehaviour, IAsset
{
	[SerializeField]
	private string m_id;

	[SerializeField]
	[HideInInspector]
	private string m_assetGuid;

	[SerializeField]
	private MapLayoutData m_data = new MapLayoutData();

	public MapLayoutData Data { get { return m_data; } }

	public string AssetId { get { return m_id; } }
	public string AssetGuid { get { return m_assetGuid; } }
}
