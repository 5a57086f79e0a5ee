/*
 * Fetches a tab-separated spreadsheet export, picks the feed for the system language and reports
 * it through the callbacks, with a PlayerPrefs cache on both sides of the download. A cache
 * younger than the expiry window answers without any request; otherwise DownloadNews runs on a
 * persistent helper. A good download is cached. A network, parse or version failure first falls
 * back to the cache, even an expired one, and reports failure only if that also fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

#pragma warning disable 0414

namespace Fentera.News
{
	// Downloads news from a published Google Sheets TSV
	public class GoogleSheetsNewsFeedService : INewsFeedService
	{
		const int k_newsFeedVersion = 1;
		const string k_baseDownloadURL = "https://docs.google.com/spreadsheets/d/YOUR_SPREADSHEET_ID/pub?gid=YOUR_SHEET_GID&single=true&output=tsv";


		GoogleSheetsNewsFeedServiceHelper m_helper = null;

		public GoogleSheetsNewsFeedService()
		{

		}

		#region INewsFeedService implementation

		public Action<string> OnGetNewsFailedEvent { get; set; }
		public Action<NewsFeed> OnGetNewsSucceededEvent { get; set; }

		public bool IsOperationInProgress { get; private set; }

		public void GetNewsFeedAsync()
		{
			if (IsOperationInProgress)
			{
				return;
			}

			IsOperationInProgress = true;

			CreateHelper();

			if (!NewsFeedLanguage.CanGetNewsForCurrentLanguage())
			{
				if (OnGetNewsFailedEvent != null)
				{
					OnGetNewsFailedEvent.Invoke("Cannot get news feed for current language");
				}
				IsOperationInProgress = false;
				return;
			}

			// A fresh cache answers synchronously: the success callback fires before
			// GetNewsFeedAsync returns, and the busy flag is already cleared.
			if (AttemptToLoadFromCache())
			{
				return;
			}

			m_helper.StartCoroutine(DownloadNews());
		}

		#endregion

		IEnumerator DownloadNews()
		{
			Debug.Log("Getting news feed via Google Sheets");

			Debug.Log("News download url: " + GetNewsURL());

			WWW www = new WWW(GetNewsURL());

			// Yielding the WWW object suspends the coroutine until the request completes or fails.
			yield return www;

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("Error downloading news: " + www.error);
				if (!AttemptToLoadFromCache(true))
				{
					if (OnGetNewsFailedEvent != null)
					{
						OnGetNewsFailedEvent.Invoke("Error downloading news: " + www.error);
					}

					IsOperationInProgress = false;
				}
			}
			else
			{
				NewsFeed newsFeed = null;
				try
				{
					// Splits the whole response into lines; the parser treats the first three as
					// header rows and the rest as entries.
					newsFeed = GetsNewsFeedForCurrentLanguageFromTSV(www.text.Split('\n'));
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					newsFeed = null;
				}

				if (newsFeed == null)
				{
					Debug.LogError("Failed to parse TSV");
					if (!AttemptToLoadFromCache(true))
					{
						if (OnGetNewsFailedEvent != null)
						{
							OnGetNewsFailedEvent.Invoke("Failed to parse TSV");
						}

						IsOperationInProgress = false;
					}
				}
				else if (newsFeed.Version != k_newsFeedVersion)
				{
					// The sheet's version cell must equal k_newsFeedVersion; otherwise the
					// download is unusable and the cache is tried instead.
					Debug.LogErrorFormat("Downloaded newsfeed version {0} does not match current client version {1}", newsFeed.Version, k_newsFeedVersion);
					if (!AttemptToLoadFromCache(true))
					{
						if (OnGetNewsFailedEvent != null)
						{
							OnGetNewsFailedEvent.Invoke("Downloaded newsfeed version does not match current client version");
						}

						IsOperationInProgress = false;
					}
				}
				else
				{
					NewsFeedCache.SaveToCache(newsFeed);

					if (OnGetNewsSucceededEvent != null)
					{
						OnGetNewsSucceededEvent.Invoke(newsFeed);
					}

					IsOperationInProgress = false;
				}
			}
		}

		/// <summary>
		/// Returns the constant unchanged; the builder adds nothing to it.
		/// </summary>
		string GetNewsURL()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(k_baseDownloadURL);

			return sb.ToString();
		}

		/// <summary>
		/// Returns true only after it has delivered a feed and cleared the busy flag; on false the
		/// caller must report failure and clear the flag. Passing true waives the age limit, but
		/// the cached language must still match.
		/// </summary>
		bool AttemptToLoadFromCache(bool a_allowExpiredCache = false)
		{
			if (NewsFeedCache.HasValidCache(a_allowExpiredCache))
			{
				Debug.Log("Valid cache. Loading from cache");
				NewsFeed cachedNewsFeed = NewsFeedCache.LoadFromCache();
				if (cachedNewsFeed != null)
				{
					Debug.Log("Loaded from cache");
					if (OnGetNewsSucceededEvent != null)
					{
						OnGetNewsSucceededEvent.Invoke(cachedNewsFeed);
					}

					IsOperationInProgress = false;
					return true;
				}
				else
				{
					Debug.Log("Failed to load from cache");
				}
			}

			return false;
		}

		void CreateHelper()
		{
			if (m_helper != null)
			{
				return;
			}

			GameObject helperGo = new GameObject("GoogleSheetsNewsFeedService Helper");
			UnityEngine.Object.DontDestroyOnLoad(helperGo);

			m_helper = helperGo.AddComponent< GoogleSheetsNewsFeedServiceHelper>();
		}

		/// <summary>
		/// Returns the first parsed feed whose LanguageCode exactly equals the system code, e.g. FR
		/// for French. The result is null when no column group matches, and the caller treats that
		/// like a parse failure.
		/// </summary>
		NewsFeed GetsNewsFeedForCurrentLanguageFromTSV(string[] a_tsvText)
		{
			NewsFeed[] allNewsFeeds = NewsFeedTSVParsing.LoadNewsFeedFromTSVText(a_tsvText);
			if (allNewsFeeds == null)
			{
				return null;
			}

			string currentLanguageCode = NewsFeedLanguage.GetCodeForCurrentLanguage();

			for (int i = 0; i < allNewsFeeds.Length; ++i)
			{
				if (allNewsFeeds[i].LanguageCode == currentLanguageCode)
				{
					return allNewsFeeds[i];
				}
			}

			return null;
		}
	}

	public class GoogleSheetsNewsFeedServiceHelper : MonoBehaviour
	{

	}
}
