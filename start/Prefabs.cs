using UnityEngine;

/// <summary>
/// The prefabs that Game and GameState_Init instantiate: the player, the singletons of the boot
/// scene and the global singletons that live for the whole run. A prefab lies in no scene, so it
/// gets no messages until it is instantiated.
/// </summary>
public static class Prefabs
{
    /// <summary>
    /// The player; its stats and customisation come with it (its RequireComponent attributes). The
    /// customisation links the gender sets (placeholders, see BundlePlaceholders).
    /// </summary>
    public static Player Player()
    {
        Player player = SceneLoader.Add<Player>(SceneLoader.Prefab("Player"));
        PlayerCustomisation customisation = player.GetComponent<PlayerCustomisation>();
        SceneLoader.Set(customisation, "m_maleGenderSet", BundlePlaceholders.MaleGenderSet);
        SceneLoader.Set(customisation, "m_femaleGenderSet", BundlePlaceholders.FemaleGenderSet);
        return player;
    }

    public static GameObject AssetBundleManager()
    {
        GameObject prefab = SceneLoader.Prefab("AssetBundleManager");
        SceneLoader.Add<AssetBundleManager>(prefab);
        return prefab;
    }

    /// <summary>
    /// One prefab for each global singleton that the boot reaches.
    /// </summary>
    public static GameObject[] GlobalSingletons()
    {
        return new GameObject[]
        {
            Singleton<AssetManager>("AssetManager"),
            Singleton<ModManager>("ModManager"),
            Singleton<ProfileManager>("ProfileManager"),
            Singleton<Fentera.Settings.SettingsManager>("SettingsManager"),
            Singleton<Fentera.Quality.QualitySettingsManager>("QualitySettingsManager"),
            Singleton<Fentera.InputManager>("InputManager"),
        };
    }

    /// <summary>
    /// The desktop platform service, with its SteamManager (a RequireComponent of SteamPlatform).
    /// </summary>
    public static GameObject SteamPlatform()
    {
        return Singleton<Fentera.Platform.SteamPlatform>("SteamPlatform");
    }

    private static GameObject Singleton<T>(string a_name) where T : Component
    {
        GameObject prefab = SceneLoader.Prefab(a_name);
        SceneLoader.Add<T>(prefab);
        return prefab;
    }
}
