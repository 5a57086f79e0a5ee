// Stand-in for Steamworks.SteamLeaderboard_t (Steamworks.NET): the handle of a leaderboard found
// through SteamUserStats.FindLeaderboard; 0 names no leaderboard.
namespace Steamworks
{
	public struct SteamLeaderboard_t
	{
		public ulong m_SteamLeaderboard;

		public SteamLeaderboard_t(ulong value)
		{
			m_SteamLeaderboard = value;
		}
	}
}
