// Stand-in for Steamworks.SteamUGC (Steamworks.NET): queries of the local workshop, whose items are
// those that the local store file lists (none unless it lists some) and belong to the app the
// stand-in runs as. A query finds the items that carry all its required tags, in the order listed
// (there is no voting history here to rank them by trend), a page of 50 at a time. Its result comes
// through CallResult<SteamUGCQueryCompleted_t> on the next SteamAPI.RunCallbacks; before
// SteamAPI.Init the calls return the invalid handle.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamUGC
	{
		// The platform returns at most this many results a page.
		private const uint k_unNumUGCResultsPerPage = 50;

		private static readonly UGCQueryHandle_t k_UGCQueryHandleInvalid = new UGCQueryHandle_t(0xffffffffffffffffUL);

		private static ulong s_lastHandle;
		private static readonly Dictionary<ulong, Query> s_queries = new Dictionary<ulong, Query>();

		/// <summary>
		/// A query made and not released: what it asks for and, once sent, what it found.
		/// </summary>
		private sealed class Query
		{
			public uint ConsumerAppId;
			public uint Page;
			public readonly List<string> RequiredTags = new List<string>();
			public List<SteamLocalStore.WorkshopItem> Results;
		}

		public static UGCQueryHandle_t CreateQueryAllUGCRequest(EUGCQuery eQueryType, EUGCMatchingUGCType eMatchingeMatchingUGCTypeFileType, AppId_t nCreatorAppID, AppId_t nConsumerAppID, uint unPage)
		{
			if (!SteamAPI.IsInitialised || unPage == 0)
			{
				return k_UGCQueryHandleInvalid;
			}
			s_lastHandle++;
			s_queries[s_lastHandle] = new Query { ConsumerAppId = nConsumerAppID.m_AppId, Page = unPage };
			return new UGCQueryHandle_t(s_lastHandle);
		}

		/// <summary>
		/// The days over which popularity counts; the local workshop keeps no history, so the order
		/// of the results stays as listed. False for a handle of no query.
		/// </summary>
		public static bool SetRankedByTrendDays(UGCQueryHandle_t handle, uint unDays)
		{
			return FindQuery(handle) != null;
		}

		public static bool AddRequiredTag(UGCQueryHandle_t handle, string pTagName)
		{
			Query query = FindQuery(handle);
			if (query == null || string.IsNullOrEmpty(pTagName))
			{
				return false;
			}
			query.RequiredTags.Add(pTagName);
			return true;
		}

		public static SteamAPICall_t SendQueryUGCRequest(UGCQueryHandle_t handle)
		{
			Query query = FindQuery(handle);
			if (!SteamAPI.IsInitialised || query == null)
			{
				return new SteamAPICall_t(0);
			}

			List<SteamLocalStore.WorkshopItem> matching = new List<SteamLocalStore.WorkshopItem>();
			if (query.ConsumerAppId == SteamUtils.GetAppID().m_AppId)
			{
				foreach (SteamLocalStore.WorkshopItem item in SteamAPI.Store.WorkshopItems)
				{
					if (item != null && query.RequiredTags.TrueForAll(tag => item.Tags != null && item.Tags.Contains(tag)))
					{
						matching.Add(item);
					}
				}
			}
			ulong start = (ulong)(query.Page - 1) * k_unNumUGCResultsPerPage;
			int count = (int)Math.Min(k_unNumUGCResultsPerPage, (ulong)matching.Count > start ? (ulong)matching.Count - start : 0UL);
			query.Results = count > 0 ? matching.GetRange((int)start, count) : new List<SteamLocalStore.WorkshopItem>();

			var result = new SteamUGCQueryCompleted_t();
			result.m_handle = handle;
			result.m_eResult = EResult.k_EResultOK;
			result.m_unNumResultsReturned = (uint)query.Results.Count;
			return SteamAPI.CompleteCall(result);
		}

		/// <summary>
		/// The index-th result of a sent query; false (and empty details) when the query has not
		/// been sent or has fewer results.
		/// </summary>
		public static bool GetQueryUGCResult(UGCQueryHandle_t handle, uint index, out SteamUGCDetails_t pDetails)
		{
			pDetails = new SteamUGCDetails_t { m_rgchTitle = string.Empty };
			Query query = FindQuery(handle);
			if (query == null || query.Results == null || index >= query.Results.Count)
			{
				return false;
			}
			SteamLocalStore.WorkshopItem item = query.Results[(int)index];
			pDetails.m_nPublishedFileId = new PublishedFileId_t(item.PublishedFileId);
			pDetails.m_rgchTitle = item.Title ?? string.Empty;
			return true;
		}

		private static Query FindQuery(UGCQueryHandle_t handle)
		{
			Query query;
			return s_queries.TryGetValue(handle.m_UGCQueryHandle, out query) ? query : null;
		}
	}
}
