// Stand-in for Steamworks.SteamUserStats (Steamworks.NET): leaderboards and the user's stats kept on
// this machine for the signed-in local user. Higher scores rank first; a leaderboard is found by any
// non-empty name, and is made on first use, as the game's boards exist on the platform. Results come
// through CallResult<T> on the next SteamAPI.RunCallbacks; before SteamAPI.Init the calls return the
// invalid handle. A stat is any non-empty name, 0 until set; SetStat changes the local copy, which
// StoreStats writes to the local store file.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamUserStats
	{
		// The platform keeps at most this many detail values with a score.
		private const int k_cLeaderboardDetailsMax = 64;

		// Stats set since the last StoreStats.
		private static readonly Dictionary<string, int> s_unstoredStats = new Dictionary<string, int>();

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

		/// <summary>
		/// The stat's value as set last (stored or not); false before SteamAPI.Init or for no name.
		/// </summary>
		public static bool GetStat(string pchName, out int pData)
		{
			pData = 0;
			if (!SteamAPI.IsInitialised || string.IsNullOrEmpty(pchName))
			{
				return false;
			}
			if (!s_unstoredStats.TryGetValue(pchName, out pData))
			{
				SteamAPI.Store.Stats.TryGetValue(pchName, out pData);
			}
			return true;
		}

		public static bool SetStat(string pchName, int nData)
		{
			if (!SteamAPI.IsInitialised || string.IsNullOrEmpty(pchName))
			{
				return false;
			}
			s_unstoredStats[pchName] = nData;
			return true;
		}

		/// <summary>
		/// Writes the stats set since the last call to the local store file.
		/// </summary>
		public static bool StoreStats()
		{
			if (!SteamAPI.IsInitialised)
			{
				return false;
			}
			if (s_unstoredStats.Count > 0)
			{
				foreach (KeyValuePair<string, int> stat in s_unstoredStats)
				{
					SteamAPI.Store.Stats[stat.Key] = stat.Value;
				}
				s_unstoredStats.Clear();
				SteamAPI.Store.Save();
			}
			return true;
		}
	}
}
