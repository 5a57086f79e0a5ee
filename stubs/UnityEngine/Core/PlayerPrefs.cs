// Stand-in for UnityEngine.PlayerPrefs (Unity engine): named integer and string settings, kept in
// the file PlayerPrefs.json in Application.persistentDataPath. Read on first use, written on each
// change. A key holds one kind of value; asking for the other kind gives the default.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
        }

        private const string k_fileName = "PlayerPrefs.json";

        private static Store s_store;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, k_fileName); }
        }

        private static Store Current
        {
            get
            {
                if (s_store == null)
                {
                    string path = FilePath;
                    s_store = File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) : null;
                    if (s_store == null)
                    {
                        s_store = new Store();
                    }
                }
                return s_store;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return Current.Ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Current.Strings.Remove(key);
            Current.Ints[key] = value;
            Write();
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Current.Strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Current.Ints.Remove(key);
            Current.Strings[key] = value;
            Write();
        }

        public static bool HasKey(string key)
        {
            return Current.Ints.ContainsKey(key) || Current.Strings.ContainsKey(key);
        }

        private static void Write()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(s_store, Formatting.Indented));
        }

        /// <summary>Forgets what was read, so that the next use reads the file again.</summary>
        internal static void ClearCache()
        {
            s_store = null;
        }
    }
}
