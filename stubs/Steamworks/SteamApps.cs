// Stand-in for Steamworks.SteamApps (Steamworks.NET): add-on (DLC) ownership. No add-on is owned:
// BIsDlcInstalled answers false unless a test itself has called SetDlcInstalledForTest (a member of
// this stand-in only, which no start, setting or file calls).
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamApps
	{
		private static readonly HashSet<uint> s_installedDlcForTest = new HashSet<uint>();

		public static bool BIsDlcInstalled(AppId_t appID)
		{
			return SteamAPI.IsInitialised && s_installedDlcForTest.Contains(appID.m_AppId);
		}

		/// <summary>
		/// For tests only: makes BIsDlcInstalled answer a_installed for the add-on.
		/// </summary>
		public static void SetDlcInstalledForTest(AppId_t a_appId, bool a_installed)
		{
			if (a_installed)
			{
				s_installedDlcForTest.Add(a_appId.m_AppId);
			}
			else
			{
				s_installedDlcForTest.Remove(a_appId.m_AppId);
			}
		}
	}
}
