/*
 * Supplies the platform segment of news file paths. GetCodeForCurrentPlatform returns STEAM on
 * every platform, so CanGetNewsForCurrentPlatform is always true and the other three codes are
 * never returned here.
 */
using UnityEngine;

namespace Fentera.News
{
	// Helper methods for converting RuntimePlatform into platform code for news service
	public static class NewsFeedPlatform
	{
		public const string NewsPlatformCodeSteam = "STEAM";
		public const string NewsPlatformCodeGoG = "GOG";
		public const string NewsPlatformCodeXboxOne = "XBOXONE";
		public const string NewsPlatformCodePS4 = "PS4";
		
		public static bool CanGetNewsForCurrentPlatform()
		{
			string platformCode = GetCodeForCurrentPlatform();

			if (string.IsNullOrEmpty(platformCode))
			{
				return false;
			}

			return true;
		}

		public static string GetCodeForCurrentPlatform()
		{
			return NewsPlatformCodeSteam;
		}
	}
}
