/*
 * Keeps the list of mods loaded from asset bundles under the download location, and exposes itself
 * as a singleton while its GameObject exists. LoadMods is a coroutine that waits until no mod
 * installation is pending. It then loads one bundle per subdirectory of the mod folder and keeps
 * each loaded asset that has a Mod component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ModManager : MonoBehaviour, IGlobalSingleton
{
    public class SteamMod
    {
        public string Name;
        public ulong SteamId;
    }

    private static ModManager m_instance;
    private List<Mod> m_mods = new List<Mod>();
    private List<SteamMod> m_steamMods = new List<SteamMod>();
    /// <summary>
    /// Static, so it can be read and set without an instance; LoadMods waits while it is true.
    /// </summary>
    private static bool m_waitingForModsToInstall;

    public static ModManager Instance { get { return m_instance; } }
    public static bool WaitingForModsToInstall { get { return m_waitingForModsToInstall; } set { m_waitingForModsToInstall = value; } }
    public List<Mod> Mods { get { return m_mods; } }
    public List<SteamMod> SteamMods { get { return m_steamMods; } }

    private void Awake()
    {
        m_instance = this;
    }

    private void OnDestroy()
    {
        m_instance = null;
    }

    /// <summary>
    /// Linear search by exact name that returns the first match, or null if none matches.
    /// </summary>
    public Mod GetMod(string a_modName)
    {
        for (int i = 0; i < m_mods.Count; i++)
        {
            Mod mod = m_mods[i];
            if (mod.ModName == a_modName)
            {
                return mod;
            }
        }
        return null;
    }

    public IEnumerator LoadMods()
    {
        AssetBundleManager assetBundleManager = AssetBundleManager.Instance;
        
        while (m_waitingForModsToInstall)
        {
            yield return null;
        }

        string path = assetBundleManager.BaseDownloadingURL + "mod/";

        if (!System.IO.Directory.Exists(path))
            yield break;

        var subDirs = System.IO.Directory.GetDirectories(path);
        foreach (var subDir in subDirs)
        {
            // The folder path after the mod path becomes the mod name. Example: path "X/mod/" and
            // folder "X/mod/weapons" give "weapons".
            string modName = subDir.Substring(path.Length);
            string modFilename = Mod.MakeAssetBundleName(modName, "mod");

            AssetBundleLoadAssetOperation modOperation =
                assetBundleManager.LoadAssetAsync<GameObject>(modFilename, Mod.ModAssetPath);
            // A null operation, a missing asset or an asset without a Mod component skips that
            // folder and does not stop the scan.
            if (modOperation == null)
                continue;

            // Steps the load operation by hand and yields each of its steps, so the caller's
            // coroutine waits for the load to finish.
            while (modOperation.MoveNext())
                yield return modOperation.Current;

            GameObject modGameObject = modOperation.GetAsset<GameObject>();
            if (modGameObject == null)
                continue;
            Mod m = modGameObject.GetComponent<Mod>();
            if (m == null)
                continue;
            
            m_mods.Add(m);
        }
    }

    public bool HasInstance { get { return m_instance != null; } }
}
