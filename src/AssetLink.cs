using System;

/// <summary>
/// A serializable reference to an asset of the asset manager by its id and its guid. Two links are
/// equal when they are of the same type and name the same asset; == and != compare them that way,
/// and a link is == null only when there is no link object at all (an empty link is IsNull).
/// </summary>
[Serializable]
public abstract class AssetLink
{
	public string m_id;

	public string m_assetGuid;

	/// <summary>
	/// The type of asset that the link names.
	/// </summary>
	public abstract Type Type { get; }

	public string Id
	{
		get { return m_id; }
	}

	public string AssetGuid
	{
		get { return m_assetGuid; }
	}

	/// <summary>
	/// True when the link names no asset: it has neither an id nor a guid.
	/// </summary>
	public virtual bool IsNull
	{
		get { return string.IsNullOrEmpty( m_id ) && string.IsNullOrEmpty( m_assetGuid ); }
	}

	/// <summary>
	/// A link of another type never equals this one, so a subclass may cast a_other to its own
	/// type once this returned true.
	/// </summary>
	public virtual bool Equals( AssetLink a_other )
	{
		if ( object.ReferenceEquals( a_other, null ) || a_other.GetType() != GetType() )
		{
			return false;
		}

		return m_id == a_other.m_id && m_assetGuid == a_other.m_assetGuid;
	}

	public override bool Equals( object a_obj )
	{
		return Equals( a_obj as AssetLink );
	}

	/// <summary>
	/// A null id or guid hashes like an empty one.
	/// </summary>
	public override int GetHashCode()
	{
		int hash = ( m_id ?? string.Empty ).GetHashCode();
		hash = hash * 31 + ( m_assetGuid ?? string.Empty ).GetHashCode();
		return hash;
	}

	public static bool operator ==( AssetLink a_left, AssetLink a_right )
	{
		if ( object.ReferenceEquals( a_left, a_right ) )
		{
			return true;
		}

		if ( object.ReferenceEquals( a_left, null ) || object.ReferenceEquals( a_right, null ) )
		{
			return false;
		}

		return a_left.Equals( a_right );
	}

	public static bool operator !=( AssetLink a_left, AssetLink a_right )
	{
		return !( a_left == a_right );
	}
}
