using System.Collections.Generic;

/// <summary>
/// Read access to a library of assets of one type.
/// </summary>
public interface IAssetQuery<T> where T : UnityEngine.Object, IAsset
{
	IEnumerable<T> Assets { get; }

	T GetById( string a_key );

	/// <summary>
	/// The guid takes precedence; the id is used when the guid is empty or unknown.
	/// </summary>
	T Get( string a_id, string a_guid );

	/// <summary>
	/// Whether the asset was in the library when its base content was bookmarked.
	/// </summary>
	bool IsBookmarked( IAsset a_asset );
}
