// Stand-in for Steamworks.SteamAPICall_t (Steamworks.NET): the handle of an asynchronous call; 0 is
// the invalid handle returned when the platform is not initialised.
namespace Steamworks
{
	public struct SteamAPICall_t
	{
		public ulong m_SteamAPICall;

		public SteamAPICall_t(ulong value)
		{
			m_SteamAPICall = value;
		}
	}
}
