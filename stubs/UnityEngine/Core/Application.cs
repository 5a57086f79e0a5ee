// Stand-in for UnityEngine.Application (Unity engine): the running player. persistentDataPath is
// the folder named by the environment variable GAME_DATA_PATH, else one under the user's home
// (made on first use); streamingAssetsPath is the folder named by GAME_STREAMING_ASSETS_PATH, else
// StreamingAssets beside the program. logMessageReceived hears every Debug message. Quit asks the
// frame loop to end: at the end of that frame the MonoBehaviours get OnApplicationQuit, isPlaying
// turns false and EngineLoop.QuitRequested tells the loop's owner to stop.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private const string k_dataPathVariable = "GAME_DATA_PATH";
        private const string k_defaultDataFolder = ".game-data";
        private const string k_streamingAssetsPathVariable = "GAME_STREAMING_ASSETS_PATH";
        private const string k_defaultStreamingAssetsFolder = "StreamingAssets";

        private static bool s_isPlaying = true;
        private static ThreadPriority s_backgroundLoadingPriority;

        public static event LogCallback logMessageReceived;

        public static bool isPlaying
        {
            get { return s_isPlaying; }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(k_dataPathVariable);
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), k_defaultDataFolder);
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>The folder of the files shipped beside the program, read as they are (not made here).</summary>
        public static string streamingAssetsPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(k_streamingAssetsPathVariable);
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(AppContext.BaseDirectory, k_defaultStreamingAssetsFolder);
                }
                return path;
            }
        }

        /// <summary>The player platform of the operating system this runs on.</summary>
        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    return RuntimePlatform.WindowsPlayer;
                }
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    return RuntimePlatform.OSXPlayer;
                }
                return RuntimePlatform.LinuxPlayer;
            }
        }

        /// <summary>The language of the user's culture, English when it is none of those named.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                switch (culture.TwoLetterISOLanguageName)
                {
                    case "zh":
                        return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW", StringComparison.Ordinal) || culture.Name.EndsWith("HK", StringComparison.Ordinal)
                            ? SystemLanguage.Chinese : SystemLanguage.ChineseSimplified;
                    case "fr":
                        return SystemLanguage.French;
                    case "de":
                        return SystemLanguage.German;
                    case "hu":
                        return SystemLanguage.Hungarian;
                    case "it":
                        return SystemLanguage.Italian;
                    case "ja":
                        return SystemLanguage.Japanese;
                    case "ko":
                        return SystemLanguage.Korean;
                    case "pl":
                        return SystemLanguage.Polish;
                    case "pt":
                        return SystemLanguage.Portuguese;
                    case "ru":
                        return SystemLanguage.Russian;
                    case "es":
                        return SystemLanguage.Spanish;
                    case "uk":
                        return SystemLanguage.Ukrainian;
                    default:
                        return SystemLanguage.English;
                }
            }
        }

        public static ThreadPriority backgroundLoadingPriority
        {
            get { return s_backgroundLoadingPriority; }
            set { s_backgroundLoadingPriority = value; }
        }

        public static void Quit()
        {
            EngineLoop.RequestQuit();
        }

        internal static void SetPlaying(bool a_isPlaying)
        {
            s_isPlaying = a_isPlaying;
        }

        internal static void RaiseLogMessage(string a_condition, string a_stackTrace, LogType a_type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
            {
                handler(a_condition, a_stackTrace, a_type);
            }
        }
    }
}
