// Stand-in for Steamworks.LeaderboardScoreUploaded_t (Steamworks.NET): the result of
// UploadLeaderboardScore, delivered through CallResult<LeaderboardScoreUploaded_t>.
namespace Steamworks
{
	public struct LeaderboardScoreUploaded_t
	{
		public byte m_bSuccess;
		public int m_nGlobalRankNew;
	}
}
