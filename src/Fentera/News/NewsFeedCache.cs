/*
 * Stores a single NewsFeed in PlayerPrefs as JSON, with its save time, language code and version,
 * and decides whether that entry may be served. The services call HasValidCache before
 * LoadFromCache. SaveToCache, called after a good download, overwrites all four keys.
 */
using System;
using UnityEngine;

namespace Fentera.News
{
	// Handles caching NewsFeed data
	public static class NewsFeedCache
	{
		const string k_dateTimePrefsKey = "NewsFeedCachedDateTime";
		const string k_jsonPrefsKey = "NewsFeedCachedJson";
		const string k_languagePrefsKey = "NewsFeedCachedLanguage";
		const string k_versionPrefsKey = "NewsFeedCachedVersion";

		const int k_cachedNewsExpirationHours = 20;	//dont return cached news that is this many hours old

		/// <summary>
		/// A language mismatch or a missing or unparsable timestamp always invalidates;
		/// a_allowExpiredCache only waives the age check. Example: an entry saved 10 hours ago is
		/// valid and one saved 21 hours ago is not. A save time in the future gives a negative span
		/// and is also rejected.
		/// </summary>
		public static bool HasValidCache(bool a_allowExpiredCache = false)
		{
			if (!PlayerPrefs.HasKey(k_jsonPrefsKey) ||
				!PlayerPrefs.HasKey(k_dateTimePrefsKey) ||
				!PlayerPrefs.HasKey(k_languagePrefsKey))
			{
				return false;
			}

			string currentLanguageKey = NewsFeedLanguage.GetCodeForCurrentLanguage();
			string cachedLanguageKey = PlayerPrefs.GetString(k_languagePrefsKey);

			if (currentLanguageKey != cachedLanguageKey)
			{
				return false;
			}

			DateTime currentNewsFeedDateTime = DateTime.Now;

			long cachedNewsFeedBinary = 0;
			// The time is stored as the string form of DateTime.ToBinary, so it is read back by
			// parsing a long and passing it to FromBinary.
			if (!long.TryParse(PlayerPrefs.GetString(k_dateTimePrefsKey), out cachedNewsFeedBinary))
			{
				return false;
			}
			DateTime cachedNewsFeedDateTime = DateTime.FromBinary(cachedNewsFeedBinary);

			//check to see if past allowed time
			TimeSpan timeSpanSinceCache = currentNewsFeedDateTime.Subtract(cachedNewsFeedDateTime);
			if (!a_allowExpiredCache && (timeSpanSinceCache.TotalHours > k_cachedNewsExpirationHours || timeSpanSinceCache.TotalHours < 0))
			{
				return false;
			}

			return true;
		}

		public static void SaveToCache(NewsFeed a_newsFeed)
		{
			string newsFeedJson = JsonUtility.ToJson(a_newsFeed);
			PlayerPrefs.SetString(k_jsonPrefsKey, newsFeedJson);
			PlayerPrefs.SetString(k_dateTimePrefsKey, DateTime.Now.ToBinary().ToString());
			PlayerPrefs.SetString(k_languagePrefsKey, a_newsFeed.LanguageCode);
			PlayerPrefs.SetInt(k_versionPrefsKey, a_newsFeed.Version);
		}

		public static NewsFeed LoadFromCache()
		{
			// The null default makes an absent key return null before any parsing is tried.
			string newsFeedJson = PlayerPrefs.GetString(k_jsonPrefsKey, null);
			if (newsFeedJson == null)
			{
				return null;
			}

			NewsFeed newsFeed = null;
			try
			{
				newsFeed = JsonUtility.FromJson< NewsFeed>(newsFeedJson);
			}
			catch
			{
				return null;
			}

			return newsFeed;
		}
	}
}
