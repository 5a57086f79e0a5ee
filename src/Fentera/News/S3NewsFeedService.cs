/*
 * Downloads a JSON news file for the current platform and language from a fixed S3 base URL and
 * reports it through the success or failure callbacks, with a PlayerPrefs cache around the
 * request. GetNewsFeedAsync checks language and platform support, serves a cache younger than the
 * expiry window without downloading, and otherwise starts DownloadNews on a persistent helper. A
 * feed whose version matches k_newsFeedVersion is cached and delivered. A download, parse or
 * version problem falls back to the cache with expiry ignored and reports failure only if that
 * also fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

#pragma warning disable 0414

namespace Fentera.News
{
	// Downloads news from the news feed service on S3
	[global::Fentera.IOC.DependencyService(typeof(INewsFeedService), RuntimePlatform.WindowsEditor, RuntimePlatform.WindowsPlayer,
										   RuntimePlatform.OSXEditor, RuntimePlatform.OSXPlayer, RuntimePlatform.LinuxPlayer)]
	public class S3NewsFeedService : INewsFeedService
	{
		const int k_newsFeedVersion = 1;
		const string k_baseDownloadURL = "https://s3-us-west-2.amazonaws.com/your-news-bucket/NewsFeed/";
		const string k_baseFileName = "News";
		const string k_baseFileExtenstion = ".json";

		S3NewsFeedServiceHelper m_helper = null;

		public S3NewsFeedService()
		{

		}

		#region INewsFeedService implementation

		public Action<string> OnGetNewsFailedEvent { get; set; }
		public Action<NewsFeed> OnGetNewsSucceededEvent { get; set; }

		public bool IsOperationInProgress { get; private set; }

		public void GetNewsFeedAsync()
		{
			// Overlapping calls are dropped without a callback.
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

			// With the platform code fixed to STEAM, this check always passes.
			if (!NewsFeedPlatform.CanGetNewsForCurrentPlatform())
			{
				if (OnGetNewsFailedEvent != null)
				{
					OnGetNewsFailedEvent.Invoke("Cannot get news feed for current platform");
				}
				IsOperationInProgress = false;
				return;
			}

			if (AttemptToLoadFromCache())
			{
				return;
			}

			m_helper.StartCoroutine(DownloadNews());
		}

		#endregion

		IEnumerator DownloadNews()
		{
			Debug.Log("Getting news feed via S3");

			Debug.Log("News download url: " + GetNewsURLForCurrentLanguage());

			WWW www = new WWW(GetNewsURLForCurrentLanguage());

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
					// A parse exception is logged and turned into null, so it shares the cache
					// fallback with other parse failures.
					newsFeed = JsonUtility.FromJson<NewsFeed>(www.text);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					newsFeed = null;
				}

				if (newsFeed == null)
				{
					Debug.LogError("Failed to deserialize json");
					if (!AttemptToLoadFromCache(true))
					{
						if (OnGetNewsFailedEvent != null)
						{
							OnGetNewsFailedEvent.Invoke("Failed to deserialize json");
						}

						IsOperationInProgress = false;
					}
				}
				else if (newsFeed.Version != k_newsFeedVersion)
				{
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
					// Only a version-matching feed is cached, and saving restamps the time, which
					// restarts the expiry window.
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
		/// For German the result is the base URL followed by STEAM/News_DE.json; the platform
		/// segment comes from NewsFeedPlatform and the language code from NewsFeedLanguage.
		/// </summary>
		string GetNewsURLForCurrentLanguage()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(k_baseDownloadURL);
			sb.Append(NewsFeedPlatform.GetCodeForCurrentPlatform());
			sb.Append('/');
			sb.Append(k_baseFileName);
			sb.Append('_');
			sb.Append(NewsFeedLanguage.GetCodeForCurrentLanguage());
			sb.Append(k_baseFileExtenstion);

			return sb.ToString();
		}

		/// <summary>
		/// On true the success callback has fired and the busy flag is cleared; on false nothing
		/// was reported, and the caller must do both.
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

			Debug.Log("Cache is not valid");
			return false;
		}

		/// <summary>
		/// Creates the coroutine host once per service; DontDestroyOnLoad keeps it, and any running
		/// download, alive across scene loads.
		/// </summary>
		void CreateHelper()
		{
			if (m_helper != null)
			{
				return;
			}

			GameObject helperGo = new GameObject("S3NewsFeedService Helper");
			UnityEngine.Object.DontDestroyOnLoad(helperGo);

			m_helper = helperGo.AddComponent< S3NewsFeedServiceHelper>();
		}
	}

	/// <summary>
	/// An empty MonoBehaviour that serves only as the StartCoroutine target, because the service
	/// itself is not a component.
	/// </summary>
	public class S3NewsFeedServiceHelper : MonoBehaviour
	{

	}
}
