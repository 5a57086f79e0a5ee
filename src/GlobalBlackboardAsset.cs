using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// A global blackboard kept as an asset in one of the asset manager's blackboard libraries,
/// found there by its id or by its guid.
/// </summary>
public class GlobalBlackboardAsset : GlobalBlackboard, IAsset
{
	[SerializeField]
	private string m_id;

	[SerializeField]
	[HideInInspector]
	private string m_assetGuid;

	public string AssetId
	{
		get { return m_id; }
	}

	public string AssetGuid
	{
		get { return m_assetGuid; }
	}
}
