using System;

/// <summary>
/// A link to an asset of type T. It resolves through the library that AssetLibrary names: by its
/// guid first and by its id when the guid is empty or unknown.
/// </summary>
[Serializable]
public abstract class AssetLink<T> : AssetLink where T : UnityEngine.Object, IAsset
{
	public abstract IAssetQuery<T> AssetLibrary { get; }

	/// <summary>
	/// Null for an empty link, or when the library holds no asset with the link's guid or id.
	/// </summary>
	public virtual T Resolve()
	{
		if ( IsNull )
		{
			return null;
		}

		return AssetLibrary.Get( m_id, m_assetGuid );
	}

	/// <summary>
	/// Links to the asset by its id and guid. A null asset empties the link.
	/// </summary>
	public virtual void Set( T a_asset )
	{
		if ( a_asset == null )
		{
			m_id = null;
			m_assetGuid = null;
			return;
		}

		m_id = a_asset.AssetId;
		m_assetGuid = a_asset.AssetGuid;
	}

	/// <summary>
	/// True when the link resolves to that very asset (for a card link set from a spawned card,
	/// that card).
	/// </summary>
	public bool LinksTo( T a_asset )
	{
		return Resolve() == a_asset;
	}
}
