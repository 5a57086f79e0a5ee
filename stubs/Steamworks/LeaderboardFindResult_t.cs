// Stand-in for Steamworks.LeaderboardFindResult_t (Steamworks.NET): the result of FindLeaderboard,
// delivered through CallResult<LeaderboardFindResult_t>.
namespace Steamworks
{
	public struct LeaderboardFindResult_t
	{
		public SteamLeaderboard_t m_hSteamLeaderboard;
		public byte m_bLeaderboardFound;
	}
}
