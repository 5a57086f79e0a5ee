// Stand-in for Steamworks.SteamFriends (Steamworks.NET): the local user's rich presence, kept as set
// within the platform's limits, and the overlay, which is not there: an overlay request is logged
// and nothing opens.
using System.Collections.Generic;
using System.Text;

namespace Steamworks
{
	public static class SteamFriends
	{
		// The platform's limits on rich presence: keys per user, and key and value lengths in bytes
		// with the terminating zero.
		private const int k_cchMaxRichPresenceKeys = 30;
		private const int k_cchMaxRichPresenceKeyLength = 64;
		private const int k_cchMaxRichPresenceValueLength = 256;

		private static readonly Dictionary<string, string> s_richPresence = new Dictionary<string, string>();

		public static void ActivateGameOverlayToWebPage(string pchURL)
		{
			UnityEngine.Debug.Log("Steam overlay request (no overlay): web page " + pchURL);
		}

		public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag)
		{
			UnityEngine.Debug.Log("Steam overlay request (no overlay): store page of app " + nAppID.m_AppId + " (" + eFlag + ")");
		}

		/// <summary>
		/// Sets the key's value, or removes the key when the value is empty. False before
		/// SteamAPI.Init, for a key or value over the length limit, or when the user already has as
		/// many keys as allowed.
		/// </summary>
		public static bool SetRichPresence(string pchKey, string pchValue)
		{
			if (!SteamAPI.IsInitialised || string.IsNullOrEmpty(pchKey)
				|| Encoding.UTF8.GetByteCount(pchKey) >= k_cchMaxRichPresenceKeyLength
				|| (pchValue != null && Encoding.UTF8.GetByteCount(pchValue) >= k_cchMaxRichPresenceValueLength))
			{
				return false;
			}
			if (string.IsNullOrEmpty(pchValue))
			{
				s_richPresence.Remove(pchKey);
				return true;
			}
			if (!s_richPresence.ContainsKey(pchKey) && s_richPresence.Count >= k_cchMaxRichPresenceKeys)
			{
				return false;
			}
			s_richPresence[pchKey] = pchValue;
			return true;
		}
	}
}
