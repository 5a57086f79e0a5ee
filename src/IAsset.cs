/// <summary>
/// Content that the asset manager holds in a library, found there by its id or by its guid.
/// </summary>
public interface IAsset
{
	string AssetId { get; }

	string AssetGuid { get; }
}
