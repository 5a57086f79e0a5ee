// Stand-in for Steamworks.EOverlayToStoreFlag (Steamworks.NET): what the overlay's store page does
// with the app it shows.
namespace Steamworks
{
	public enum EOverlayToStoreFlag
	{
		k_EOverlayToStoreFlag_None = 0,
	}
}
