// Stand-in for Steamworks.SteamUtils (Steamworks.NET): the id of the app the stand-in runs as. As
// the platform's library does for a program not started by the platform, it is the number in
// steam_appid.txt beside the program, read once; with no such file (or no number in it) it is 0,
// the invalid id, as it is before SteamAPI.Init.
using System;
using System.Globalization;
using System.IO;

namespace Steamworks
{
	public static class SteamUtils
	{
		private const string k_appIdFileName = "steam_appid.txt";

		private static readonly uint s_appId = ReadAppId();

		public static AppId_t GetAppID()
		{
			return new AppId_t(SteamAPI.IsInitialised ? s_appId : 0u);
		}

		private static uint ReadAppId()
		{
			string path = Path.Combine(AppContext.BaseDirectory, k_appIdFileName);
			uint appId;
			if (File.Exists(path) && uint.TryParse(File.ReadAllText(path).Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out appId))
			{
				return appId;
			}
			return 0u;
		}
	}
}
