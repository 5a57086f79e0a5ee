using UnityEngine;

/// <summary>
/// The prefabs that Game and GameState_Init instantiate: the player, the singletons of the boot
/// scene and the global singletons that live for the whole run. A prefab lies in no scene, so it
/// gets no messages until it is instantiated.
/// </summary>
public static class Prefabs
{
    /// <summary>
    /// The card table's scene, "bundle:scene".
    /// </summary>
    private const string k_cardTableScene = "cardtable:card_table";

    /// <summary>
    /// The player; its stats and customisation come with it (its RequireComponent attributes). The
    /// customisation links the gender sets (placeholders, see BundlePlaceholders). The initial deck
    /// and loadout are card sets of the game's content: the deck links the blank card of the
    /// bundles (BundlePlaceholders), the loadout is empty.
    /// </summary>
    public static Player Player()
    {
        Player player = SceneLoader.Add<Player>(SceneLoader.Prefab("Player"));
        CardSet initialDeck = SceneLoader.Add<CardSet>(SceneLoader.Prefab("InitialDeck"));
        CardLink initialCard = new CardLink();
        initialCard.m_id = BundlePlaceholders.InitialCard;
        initialCard.m_assetGuid = BundlePlaceholders.InitialCard;
        SceneLoader.Set(initialDeck, "m_cardLinks", new System.Collections.Generic.List<CardLink> { initialCard });
        SceneLoader.Set(player, "m_initialDeck", initialDeck);
        SceneLoader.Set(player, "m_initialLoadout", SceneLoader.Add<CardSet>(SceneLoader.Prefab("InitialLoadout")));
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
    /// One prefab for each global singleton of the game (the platform's, SteamPlatform, apart).
    /// The music and sound managers get blank audio (channels with a source each, a mixer), the card
    /// table loader its scene; the rest hold nothing that the start reaches, so their fields stay
    /// empty.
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
            InputManager(),
            Singleton<Fentera.GC.GarbageCollectionManager>("GarbageCollectionManager"),
            Singleton<BuildStampManager>("BuildStampManager"),
            Singleton<LocalisationManager>("LocalisationManager"),
            Singleton<AddonManager>("AddonManager"),
            Singleton<AchievementManager>("AchievementManager"),
            Singleton<LeaderboardManager>("LeaderboardManager"),
            Singleton<PerformanceAnalytics>("PerformanceAnalytics"),
            MusicManager(),
            SoundManager(),
            Singleton<EncounterMusicManager>("EncounterMusicManager"),
            Singleton<LevelManager>("LevelManager"),
            CardTableLoader(),
            Singleton<RenderSettingsOverride>("RenderSettingsOverride"),
            Singleton<TwitchManager>("TwitchManager"),
        };
    }

    /// <summary>
    /// The input manager, with the interface's input poller (UIInputManager) that reads it.
    /// </summary>
    private static GameObject InputManager()
    {
        GameObject prefab = Singleton<Fentera.InputManager>("InputManager");
        SceneLoader.Add<UIInputManager>(prefab);
        return prefab;
    }

    /// <summary>
    /// The card table loader with its one table scene, the default: a scene of the bundles, an
    /// engine asset (not written: its bundle is not there).
    /// </summary>
    private static GameObject CardTableLoader()
    {
        GameObject prefab = Singleton<CardTableLoader>("CardTableLoader");
        Scene scene = SceneLoader.Add<Scene>(SceneLoader.Prefab("CardTableScene"));
        ContentReference reference = new ContentReference();
        SceneLoader.Set(reference, "m_reference", k_cardTableScene);
        SceneLoader.Set(scene, "m_sceneReference", reference);
        global::CardTableLoader.CardTableSceneDef table = new global::CardTableLoader.CardTableSceneDef { SceneType = global::CardTableLoader.CardTableSceneType.Default, Scene = scene };
        SceneLoader.Set(prefab.GetComponent<CardTableLoader>(), "m_cardTableScenes", new[] { table });
        return prefab;
    }

    /// <summary>
    /// The music manager crossfades between two channels, each a sound group with one source.
    /// </summary>
    private static GameObject MusicManager()
    {
        GameObject prefab = SceneLoader.Prefab("MusicManager");
        MusicManager music = SceneLoader.Add<MusicManager>(prefab);
        SoundGroup[] channels = { SceneLoader.Add<SoundGroup>(prefab, "ChannelA"), SceneLoader.Add<SoundGroup>(prefab, "ChannelB") };
        foreach (SoundGroup channel in channels)
        {
            SceneLoader.Set(channel, "m_instances", new AudioSource[] { SceneLoader.Add<AudioSource>(channel.gameObject) });
        }
        SceneLoader.Set(music, "m_channels", channels);
        return prefab;
    }

    /// <summary>
    /// The sound manager: the mixer and a channel of each type, whose volumes come from the settings.
    /// </summary>
    private static GameObject SoundManager()
    {
        GameObject prefab = SceneLoader.Prefab("SoundManager");
        SoundManager sound = SceneLoader.Add<SoundManager>(prefab);
        SceneLoader.Set(sound, "m_mixer", new UnityEngine.Audio.AudioMixer());
        System.Array types = System.Enum.GetValues(typeof(SoundChannel.Type));
        SoundChannel[] channels = new SoundChannel[types.Length];
        for (int i = 0; i < channels.Length; i++)
        {
            channels[i] = new SoundChannel();
            SceneLoader.Set(channels[i], "m_type", types.GetValue(i));
            SceneLoader.Set(channels[i], "m_attenuateVariables", new string[0]);
        }
        SceneLoader.Set(sound, "m_channels", channels);
        return prefab;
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
