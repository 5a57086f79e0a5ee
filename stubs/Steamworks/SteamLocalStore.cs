// Part of the Steamworks stand-in (not a Steamworks.NET type): the leaderboards and the stored user
// stats kept on this machine, in a JSON file in the engine's persistent data folder, and the items of
// the local workshop, which are those listed in that file (none unless the file lists some). A
// leaderboard's handle is its place in the list plus one.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Steamworks
{
	internal sealed class SteamLocalStore
	{
		private const string k_fileName = "SteamLocalStats.json";

		public List<Leaderboard> Leaderboards = new List<Leaderboard>();
		public Dictionary<string, int> Stats = new Dictionary<string, int>();
		public List<WorkshopItem> WorkshopItems = new List<WorkshopItem>();

		private static string FilePath
		{
			get { return Path.Combine(UnityEngine.Application.persistentDataPath, k_fileName); }
		}

		public static SteamLocalStore Load()
		{
			if (File.Exists(FilePath))
			{
				SteamLocalStore store = JsonConvert.DeserializeObject<SteamLocalStore>(File.ReadAllText(FilePath));
				if (store != null)
				{
					return store;
				}
			}
			return new SteamLocalStore();
		}

		public void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(this, Formatting.Indented));
		}

		public SteamLeaderboard_t FindOrAddLeaderboard(string a_name)
		{
			int index = Leaderboards.FindIndex(board => board.Name == a_name);
			if (index < 0)
			{
				Leaderboards.Add(new Leaderboard { Name = a_name });
				index = Leaderboards.Count - 1;
			}
			return new SteamLeaderboard_t((ulong)index + 1);
		}

		public Leaderboard GetLeaderboard(SteamLeaderboard_t a_handle)
		{
			ulong index = a_handle.m_SteamLeaderboard;
			if (index == 0 || index > (ulong)Leaderboards.Count)
			{
				return null;
			}
			return Leaderboards[(int)index - 1];
		}

		public sealed class Leaderboard
		{
			public string Name;
			public List<Entry> Entries = new List<Entry>();
		}

		public sealed class Entry
		{
			public ulong SteamId;
			public string PersonaName;
			public int Score;
			public int[] Details;
		}

		public sealed class WorkshopItem
		{
			public ulong PublishedFileId;
			public string Title;
			public List<string> Tags = new List<string>();
		}
	}
}
