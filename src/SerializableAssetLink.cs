using System;

using UnityEngine;

/// <summary>
/// The id and guid of a link, kept in a form that serializes whatever the link's type. Get makes
/// a link of a given type from them again.
/// </summary>
[Serializable]
public class SerializableAssetLink
{
	[SerializeField]
	private string m_id;

	[SerializeField]
	private string m_assetGuid;

	public SerializableAssetLink( AssetLink a_link )
	{
		m_id = a_link.Id;
		m_assetGuid = a_link.AssetGuid;
	}

	public string AssetGuid
	{
		get { return m_assetGuid; }
	}

	/// <summary>
	/// a_type must be an AssetLink type with a parameterless constructor.
	/// </summary>
	public AssetLink Get( Type a_type )
	{
		AssetLink link = (AssetLink)Activator.CreateInstance( a_type );
		link.m_id = m_id;
		link.m_assetGuid = m_assetGuid;
		return link;
	}
}
