// Stand-in for Steamworks.SteamUGCQueryCompleted_t (Steamworks.NET): the result of
// SteamUGC.SendQueryUGCRequest, delivered through CallResult<SteamUGCQueryCompleted_t>.
namespace Steamworks
{
	public struct SteamUGCQueryCompleted_t
	{
		public UGCQueryHandle_t m_handle;
		public EResult m_eResult;
		public uint m_unNumResultsReturned;
	}
}
