// Stand-in for Steamworks.SteamAPI (Steamworks.NET, the Steam platform service): Init signs in the
// local user (the machine's user name) and loads the leaderboards kept on this machine; calls made
// through the other stand-ins complete at once and their CallResult<T> handlers run on the next
// RunCallbacks, as the platform delivers them on the caller's thread.
using System;
using System.Collections.Generic;
using System.Text;

namespace Steamworks
{
	public static class SteamAPI
	{
		// Individual accounts start here in the platform's 64-bit id space.
		private const ulong k_individualAccountBase = 76561197960265728UL;

		private static bool s_initialised;
		private static ulong s_lastCall;
		private static readonly List<KeyValuePair<ulong, object>> s_completedCalls = new List<KeyValuePair<ulong, object>>();
		private static readonly Dictionary<ulong, Action<object>> s_callResults = new Dictionary<ulong, Action<object>>();

		internal static bool IsInitialised
		{
			get { return s_initialised; }
		}

		internal static ulong LocalSteamId { get; private set; }

		internal static string LocalPersonaName { get; private set; }

		internal static SteamLocalStore Store { get; private set; }

		/// <summary>
		/// Signs in the machine's user: the persona name is the user name and the id is made from it,
		/// so it stays the same from run to run.
		/// </summary>
		public static bool Init()
		{
			if (!s_initialised)
			{
				LocalPersonaName = Environment.UserName;
				LocalSteamId = k_individualAccountBase + Fnv1a(LocalPersonaName);
				Store = SteamLocalStore.Load();
				s_initialised = true;
			}
			return true;
		}

		/// <summary>
		/// Hands each completed call to the CallResult set on it. Calls made by these handlers are
		/// delivered on the next RunCallbacks; a result with no CallResult set on it is dropped.
		/// </summary>
		public static void RunCallbacks()
		{
			if (s_completedCalls.Count == 0)
			{
				return;
			}
			var completed = s_completedCalls.ToArray();
			s_completedCalls.Clear();
			foreach (var call in completed)
			{
				Action<object> handler;
				if (s_callResults.TryGetValue(call.Key, out handler))
				{
					s_callResults.Remove(call.Key);
					handler(call.Value);
				}
			}
		}

		/// <summary>
		/// Records a finished call and returns its handle.
		/// </summary>
		internal static SteamAPICall_t CompleteCall(object a_result)
		{
			s_lastCall++;
			s_completedCalls.Add(new KeyValuePair<ulong, object>(s_lastCall, a_result));
			return new SteamAPICall_t(s_lastCall);
		}

		internal static void SetCallResult(SteamAPICall_t a_call, Action<object> a_handler)
		{
			s_callResults[a_call.m_SteamAPICall] = a_handler;
		}

		internal static void ClearCallResult(SteamAPICall_t a_call)
		{
			s_callResults.Remove(a_call.m_SteamAPICall);
		}

		private static uint Fnv1a(string a_text)
		{
			uint hash = 2166136261u;
			foreach (byte b in Encoding.UTF8.GetBytes(a_text))
			{
				hash = unchecked((hash ^ b) * 16777619u);
			}
			return hash;
		}
	}
}
