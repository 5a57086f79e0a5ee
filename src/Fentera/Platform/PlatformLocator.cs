using UnityEngine;

namespace Fentera.Platform
{
    /// <summary>
    /// Finds the platform service of the machine the game runs on. A desktop machine (Windows,
    /// macOS, Linux) runs on Steam: its SteamPlatform is the one the boot made, or one made here
    /// on first use, with its SteamManager, kept for the whole run.
    /// </summary>
    public static class PlatformLocator
    {
        public static IPlatform GetCurrentPlatform()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.LinuxPlayer:
                    if (SteamPlatform.Instance == null)
                    {
                        GameObject platformObject = new GameObject("SteamPlatform");
                        platformObject.AddComponent<SteamManager>();
                        platformObject.AddComponent<SteamPlatform>();
                        Object.DontDestroyOnLoad(platformObject);
                    }
                    return SteamPlatform.Instance;

                default:
                    Debug.LogError("No platform service for " + Application.platform);
                    return null;
            }
        }
    }
}
