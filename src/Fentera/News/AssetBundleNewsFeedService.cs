/*
 * Loads a JSON news file for the current platform and language from an asset bundle and passes the
 * parsed NewsFeed to the success or failure callback. GetNewsFeedAsync sets the busy flag, makes a
 * persistent helper and starts DownloadNews on it. That coroutine waits for the bundle manager,
 * steps the load to completion, then deserialises the text. Every exit clears
 * IsOperationInProgress, and no language check, version check or caching happens here.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

#pragma warning disable 0414

namespace Fentera.News
{
	// Downloads news from asset bundle
	[global::Fentera.IOC.DependencyService(typeof(INewsFeedService), RuntimePlatform.PS4, RuntimePlatform.XboxOne)]
	public class AssetBundleNewsFeedService : INewsFeedService
	{
		const string k_baseFileName = "News";
		const string k_baseFileExtenstion = ".json";
		const string k_assetBundleName = "news";

		AssetBundleNewsFeedServiceHelper m_helper = null;

		public AssetBundleNewsFeedService()
		{

		}

		#region INewsFeedService implementation

		public Action<string> OnGetNewsFailedEvent { get; set; }
		public Action<NewsFeed> OnGetNewsSucceededEvent { get; set; }

		public bool IsOperationInProgress { get; private set; }

		public void GetNewsFeedAsync()
		{
			// Calls made while a load is running are ignored and get no callback.
			if (IsOperationInProgress)
			{
				return;
			}

			IsOperationInProgress = true;

			Debug.Log(GetNewsURLForCurrentLanguage());

			CreateHelper();

			m_helper.StartCoroutine(DownloadNews());
		}

		#endregion

		IEnumerator DownloadNews()
		{
			// Polls once per frame, with no timeout.
			while (AssetBundleManager.Instance == null)
			{
				yield return null;
			}

			AssetBundleLoadAssetOperation request = AssetBundleManager.Instance.LoadAssetAsync<TextAsset>(k_assetBundleName, GetNewsURLForCurrentLanguage());
			if (request == null)
			{
				if (OnGetNewsFailedEvent != null)
				{
					OnGetNewsFailedEvent.Invoke("News file not found for this platform and language");
				}

				IsOperationInProgress = false;
				yield break;
			}

			// Steps the load operation by hand and forwards each yielded value to Unity, so the
			// asset is ready before GetAsset is read.
			while (request.MoveNext())
			{
				yield return request.Current;
			}

			TextAsset textAsset = request.GetAsset<TextAsset>();

			if (textAsset == null)
			{
				if (OnGetNewsFailedEvent != null)
				{
					OnGetNewsFailedEvent.Invoke("News file not found for this platform and language");
				}

				IsOperationInProgress = false;
			}
			else
			{
				NewsFeed newsFeed = null;
				try
				{
					// A parse exception is logged and then handled the same way as a null result.
					newsFeed = JsonUtility.FromJson<NewsFeed>(textAsset.text);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					newsFeed = null;
				}
			
				if (newsFeed == null)
				{
					if (OnGetNewsFailedEvent != null)
					{
						OnGetNewsFailedEvent.Invoke("Failed to deserialize json");
					}

					IsOperationInProgress = false;
				}
				else
				{
					if (OnGetNewsSucceededEvent != null)
					{
						OnGetNewsSucceededEvent.Invoke(newsFeed);
					}

					IsOperationInProgress = false;
				}
			}
		}

		void CreateHelper()
		{
			if (m_helper != null)
			{
				return;
			}

			GameObject helperGo = new GameObject("AssetBundleNewsFeedService Helper");
			// Keeps the coroutine host alive across scene loads, so a running load is not stopped
			// by a scene change.
			UnityEngine.Object.DontDestroyOnLoad(helperGo);

			m_helper = helperGo.AddComponent< AssetBundleNewsFeedServiceHelper>();
		}

		/// <summary>
		/// Builds a path inside the bundle, not a web address; for English it gives
		/// Assets/Prefabs/NewsFeed/STEAM/News_EN.json.
		/// </summary>
		string GetNewsURLForCurrentLanguage()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Assets/Prefabs/NewsFeed/");
			sb.Append(NewsFeedPlatform.GetCodeForCurrentPlatform());
			sb.Append('/');
			sb.Append(k_baseFileName);
			sb.Append('_');
			sb.Append(NewsFeedLanguage.GetCodeForCurrentLanguage());
			sb.Append(k_baseFileExtenstion);

			return sb.ToString();
		}
	}

	public class AssetBundleNewsFeedServiceHelper : MonoBehaviour
	{

	}
}
