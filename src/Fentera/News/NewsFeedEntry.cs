using System;

namespace Fentera.News
{
	// A single news entry, with title, body contents, and an optional link
	[System.Serializable]
	public class NewsFeedEntry
	{
		public string Title;
		public string Contents;
		public string LinkURL;
		public string LinkButtonText;

		public bool HasLink()
		{
			return !string.IsNullOrEmpty(LinkURL) && !string.IsNullOrEmpty(LinkButtonText);
		}
	}
}
