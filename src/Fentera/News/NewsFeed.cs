using UnityEngine;

namespace Fentera.News
{
	// Collection of news to be displayed
	[System.Serializable]
	public class NewsFeed
	{
		public NewsFeedEntry[] Entries;
		/// <summary>
		/// Also stored as the cache's language key.
		/// </summary>
		public string LanguageCode;
		/// <summary>
		/// Must equal the client's expected version or the downloaded feed is rejected.
		/// </summary>
		public int Version;
	}
}
