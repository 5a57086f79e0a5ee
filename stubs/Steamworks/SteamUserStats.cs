// Stand-in for Steamworks.SteamUserStats (Steamworks.NET): leaderboards kept on this machine for the
// signed-in local user. Higher scores rank first; a leaderboard is found by any non-empty name, and is
// made on first use, as the game's boards exist on the platform. Results come through CallResult<T>
// on the next SteamAPI.RunCallbacks; before SteamAPI.Init the calls return the invalid handle.
using System;

namespace Steamworks
{
	public static class SteamUserStats
	{
		// The platform keeps at most this many detail values with a score.
		private const int k_cLeaderboardDetailsMax = 64;

		public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
		{
			if (!SteamAPI.IsInitialised)
			{
				return new SteamAPICall_t(0);
			}
			var result = new LeaderboardFindResult_t();
			if (!string.IsNullOrEmpty(pchLeaderboardName))
			{
				result.m_hSteamLeaderboard = SteamAPI.Store.FindOrAddLeaderboard(pchLeaderboardName);
				result.m_bLeaderboardFound = 1;
			}
			return SteamAPI.CompleteCall(result);
		}

		/// <summary>
		/// Stores the local user's score (with KeepBest only when it beats the stored one) and
		/// reports the user's rank on the board.
		/// </summary>
		public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
		{
			if (!SteamAPI.IsInitialised)
			{
				return new SteamAPICall_t(0);
			}
			var result = new LeaderboardScoreUploaded_t();
			SteamLocalStore.Leaderboard board = SteamAPI.Store.GetLeaderboard(hSteamLeaderboard);
			if (board != null)
			{
				SteamLocalStore.Entry entry = board.Entries.Find(e => e.SteamId == SteamAPI.LocalSteamId);
				bool keepStored = entry != null
					&& eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest
					&& entry.Score >= nScore;
				if (!keepStored)
				{
					if (entry == null)
					{
						entry = new SteamLocalStore.Entry { SteamId = SteamAPI.LocalSteamId };
						board.Entries.Add(entry);
					}
					int detailCount = Math.Max(0, Math.Min(Math.Min(cScoreDetailsCount, k_cLeaderboardDetailsMax), pScoreDetails != null ? pScoreDetails.Length : 0));
					entry.PersonaName = SteamAPI.LocalPersonaName;
					entry.Score = nScore;
					entry.Details = new int[detailCount];
					if (detailCount > 0)
					{
						Array.Copy(pScoreDetails, entry.Details, detailCount);
					}
					SteamAPI.Store.Save();
				}
				result.m_bSuccess = 1;
				result.m_nGlobalRankNew = 1 + board.Entries.FindAll(e => e.Score > entry.Score).Count;
			}
			return SteamAPI.CompleteCall(result);
		}
	}
}
