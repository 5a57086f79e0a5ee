// Stand-in for Steamworks.ELeaderboardUploadScoreMethod (Steamworks.NET): KeepBest keeps a stored
// score that the new one does not beat.
namespace Steamworks
{
	public enum ELeaderboardUploadScoreMethod
	{
		k_ELeaderboardUploadScoreMethodKeepBest = 1,
	}
}
