/*
 * Keeps one keyed library of loaded game assets per asset bundle and exposes each library through
 * its own property. Once AssetBundleManager is ready, every library starts an asynchronous load of
 * its bundle. The libraries then complete one at a time, and each indexes its assets by id and by
 * guid. The base content is then bookmarked, so that LoadModAssets can roll back to it and layer
 * the save slot's mods on top. Problems with keys and duplicates are reported through an
 * IAssetLoadContext, which also decides whether a later asset may replace an earlier one.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NodeCanvas.Framework;
using Fentera.Data;

/// <summary>
/// Scene component that owns every asset library, with a static Instance set in Awake. IsLoading
/// stays true until the base bundles and the mod manager's own loading have both finished in Start.
/// </summary>
public class AssetManager : MonoBehaviour, IGlobalSingleton
{
    public delegate void AssetLoadDelegate();

    /// <summary>
    /// Stores the assets of one bundle in two maps, by AssetId and by AssetGuid. A parallel pair of
    /// bookmark maps holds a snapshot that the live maps can be restored to.
    /// </summary>
    public class AssetLibrary<T> : IAssetQuery<T>, IAssetLibrary where T : UnityEngine.Object, IAsset
    {
        Dictionary<string, T> m_assetsById = new Dictionary<string, T>();
        Dictionary<string, T> m_assetsByGuid = new Dictionary<string, T>();
        Dictionary<string, T> m_bookmarkAssetsById = new Dictionary<string, T>();
        Dictionary<string, T> m_bookmarkAssetsByGuid = new Dictionary<string, T>();
        /// <summary>
        /// Pending asynchronous bundle load, set by BeginLoad and cleared by CompleteLoad; it stays
        /// null when the bundle file was not found.
        /// </summary>
        AssetBundleLoadAllAssetsOperation m_load;

        string m_bundleName;
        /// <summary>
        /// Set whenever an add actually inserts or replaces an entry, and cleared only by
        /// RevertToBookmark. SetBookmark leaves it as it is.
        /// </summary>
        bool m_hasBeenModified;

        public AssetLibrary(string a_bundleName)
        {
            m_bundleName = a_bundleName;
        }

        public IEnumerable<T> Assets
        {
            get{ return m_assetsById.Values; }
        }

        public string BundleName
        {
            get { return m_bundleName; }
        }

        public bool IsLoading
        {
            get { return m_load != null && !m_load.IsDone(); }
        }

        public bool HasBeenModified
        {
            get { return m_hasBeenModified; }
        }

        /// <summary>
        /// Component types cannot be loaded from a bundle directly, so their bundles are read as
        /// GameObject prefabs and the component is fetched from each prefab.
        /// </summary>
        private bool IsComponent
        {
            get
            {
                Type type = typeof(T);
                Type comp = typeof(UnityEngine.Component);

                return comp.IsAssignableFrom(type);
            }
        }

        /// <summary>
        /// Starts a load only if the bundle file exists at the manager's base URL plus the
        /// context's bundle path. With the default context the path is empty, so the bundle named
        /// "cards" is looked up directly under the base URL; a missing file simply leaves the
        /// library empty.
        /// </summary>
        public void BeginLoad(IAssetLoadContext a_context)
        {
            string path = a_context.BundlePath + m_bundleName;

            AssetBundleManager manager = AssetBundleManager.Instance;
            string bundle_path = manager.BaseDownloadingURL + path;

            if (File.Exists(bundle_path))
            {
                m_load = AssetBundleManager.Instance.LoadAllAssetsAsync(path, IsComponent ? typeof(GameObject) : typeof(T));
            }
        }

        /// <summary>
        /// Must run after IsLoading turns false. Each loaded asset is added through the given
        /// context, so its key errors and conflicts are reported there. For component libraries, a
        /// prefab that lacks a T component is skipped without a warning.
        /// </summary>
        public void CompleteLoad(IAssetLoadContext a_context)
        {
            if (m_load == null)
                return;
            
            if (IsComponent)
            {
                GameObject[] assets = m_load.GetAllAssets<GameObject>();
                if (assets != null)
                {
                    foreach (GameObject asset in assets)
                    {
                        T comp = asset.GetComponent<T>();
                        if (comp != null)
                            Add(comp, a_context);
                    }
                }
            }
            else
            {
                T[] assets = m_load.GetAllAssets<T>();
                if (assets != null)
                {
                    foreach (T asset in assets)
                        Add(asset, a_context);
                }
            }
                                
            // Clearing the operation makes IsLoading false and makes a repeated CompleteLoad a
            // no-op until the next BeginLoad.
            m_load = null;
        }

        /// <summary>
        /// Copies the maps rather than sharing them, so assets added later do not leak into the
        /// snapshot. The asset objects themselves are shared between the live maps and the
        /// snapshot.
        /// </summary>
        public void SetBookmark()
        {
            m_bookmarkAssetsById = new Dictionary<string, T>(m_assetsById);
            m_bookmarkAssetsByGuid = new Dictionary<string, T>(m_assetsByGuid);
        }

        /// <summary>
        /// Restores fresh copies of the snapshot, so the bookmark survives any number of later
        /// loads and reverts, and marks the library unmodified.
        /// </summary>
        public void RevertToBookmark()
        {
            m_assetsById = new Dictionary<string, T>(m_bookmarkAssetsById);
            m_assetsByGuid = new Dictionary<string, T>(m_bookmarkAssetsByGuid);

            m_hasBeenModified = false;
        }

        /// <summary>
        /// Checked by guid only, so an asset whose guid was empty at bookmark time never counts as
        /// bookmarked.
        /// </summary>
        public bool IsBookmarked(IAsset a_asset)
        {
            return m_bookmarkAssetsByGuid.ContainsKey(a_asset.AssetGuid);
        }

        public T GetById(string a_key)
        {
            return Get(m_assetsById, a_key);
        }

        public T GetByGuid(string a_key)
        {
            return Get(m_assetsByGuid, a_key);
        }

        /// <summary>
        /// Guid takes priority and id is the fallback. ReferenceEquals tests for a true C# null,
        /// bypassing Unity's overloaded == that also reports destroyed objects as null.
        /// </summary>
        public T Get(string a_id, string a_guid)
        {
            T asset = Get(m_assetsByGuid, a_guid);
            if (object.ReferenceEquals(asset, null))
                asset = Get(m_assetsById, a_id);

            return asset;
        }

        /// <summary>
        /// Null or empty keys return null without touching the map, which also avoids the exception
        /// Dictionary throws for a null key.
        /// </summary>
        private T Get(Dictionary<string, T> a_assets, string a_key)
        {
            T asset;
            if (!string.IsNullOrEmpty(a_key) && a_assets.TryGetValue(a_key, out asset))
                return asset;

            return null;
        }

        /// <summary>
        /// Public adds use the default context, so a duplicate key logs an error and the first
        /// asset is kept.
        /// </summary>
        public void Add(T a_asset)
        {
            Add(a_asset, new DefaultAssetLoadContext());
        }

        /// <summary>
        /// The id map and the guid map are updated independently. An asset with a valid guid but an
        /// empty id is still indexed by guid after the Error warning is raised for the id.
        /// </summary>
        private void Add(T a_asset, IAssetLoadContext a_context)
        {
            Add(m_assetsById, a_asset.AssetId, a_asset, a_context);
            Add(m_assetsByGuid, a_asset.AssetGuid, a_asset, a_context);
        }

        /// <summary>
        /// Only an insert or an allowed replacement marks the library modified. A conflict that is
        /// not allowed to replace still produces a warning but leaves the existing entry in place.
        /// </summary>
        void Add(Dictionary<string, T> a_assets, string a_key, T a_asset, IAssetLoadContext a_context)
        {
            if (string.IsNullOrEmpty(a_key))
                a_context.AddWarning(AssetLoadWarningType.Error, this, a_key, a_asset, null);
            else
            {
                T existing_asset;

                if (!a_assets.TryGetValue(a_key, out existing_asset))
                {
                    a_assets.Add(a_key, a_asset);

                    m_hasBeenModified = true;
                }
                else
                {
                    a_context.AddWarning(AssetLoadWarningType.Conflict, this, a_key, a_asset, existing_asset);

                    if (a_context.CanReplaceExistingAssets)
                    {
                        a_assets[a_key] = a_asset;

                        m_hasBeenModified = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Kinds of problem reported to IAssetLoadContext.AddWarning. MissingKey is the same value as
    /// Error, so both names reach the same handling.
    /// </summary>
    public enum AssetLoadWarningType
    {
        Error,
        Conflict,
        /// <summary>
        /// Error as Mod names it: the asset added to a library without a key.
        /// </summary>
        MissingKey = Error
    }

    /// <summary>
    /// Non-generic view of a library, so the manager can load, bookmark and revert every library in
    /// one loop whatever its asset type.
    /// </summary>
    public interface IAssetLibrary
    {
        string BundleName { get; }
        bool IsLoading { get; }
        bool HasBeenModified { get; }

        void BeginLoad(IAssetLoadContext a_context);
        void CompleteLoad(IAssetLoadContext a_context);
        void SetBookmark();
        void RevertToBookmark();
    }

    /// <summary>
    /// Supplies per-load settings to a library: a path prefix for the bundle, whether duplicates
    /// may overwrite existing entries, and a place to send warnings.
    /// </summary>
    public interface IAssetLoadContext
    {
        AssetLoadDelegate OnBeginLoad { get; }
        AssetLoadDelegate OnCompleteLoad { get; }
        string BundlePath { get; }
        bool CanReplaceExistingAssets { get; }

        void AddWarning<T>(AssetLoadWarningType a_warningType, IAssetQuery<T> a_assetLibrary, string a_assetKey, IAsset a_asset, IAsset a_otherAsset)
            where T : UnityEngine.Object, IAsset;
    }

    /// <summary>
    /// Context used for the base game load and for direct Add calls. It uses no path prefix, never
    /// replaces existing assets, and logs warnings to the Unity console.
    /// </summary>
    public class DefaultAssetLoadContext : IAssetLoadContext
    {
        public DefaultAssetLoadContext()
        {
        }

        public AssetLoadDelegate OnBeginLoad
        {
            get { return null; }
        }

        public AssetLoadDelegate OnCompleteLoad
        {
            get { return null; }
        }

        public string BundlePath
        {
            get { return string.Empty; }
        }

        public bool CanReplaceExistingAssets
        {
            get { return false; }
        }

        /// <summary>
        /// An Error warning logs the asset that has no key; a Conflict warning logs the key and
        /// both assets. Any other enum value throws NotSupportedException. MissingKey shares
        /// Error's value, so it takes the Error branch.
        /// </summary>
        public void AddWarning<T>(AssetLoadWarningType a_warningType, IAssetQuery<T> a_assetLibrary, string a_assetKey, IAsset a_asset, IAsset a_otherAsset) 
            where T : UnityEngine.Object, IAsset
        {
            switch (a_warningType)
            {
                case AssetLoadWarningType.Error:
                    Debug.LogError("Asset added to library without a key : " + (a_asset as UnityEngine.Object), a_asset as UnityEngine.Object);
                    break;

                case AssetLoadWarningType.Conflict:
                    Debug.LogError("Duplicate asset in library : " + a_assetKey + " - " + (a_asset as UnityEngine.Object) + " and  " + (a_otherAsset as UnityEngine.Object), a_asset as UnityEngine.Object);
                    break;

                default:
                    throw new System.NotSupportedException();
            }
        }
    }

    /// <summary>
    /// Holds the most recently awakened instance; it is nulled on destroy.
    /// </summary>
    static AssetManager m_instance;
    AssetLibrary<Card> m_cards = new AssetLibrary<Card>("cards");
    AssetLibrary<CardMark> m_cardMarks = new AssetLibrary<CardMark>("cardmarks");
    AssetLibrary<CardAppearance> m_cardAppearances = new AssetLibrary<CardAppearance>("cardappearances");
    AssetLibrary<TokenAppearance> m_tokenAppearances = new AssetLibrary<TokenAppearance>("tokenappearances");
    AssetLibrary<Trait> m_traits = new AssetLibrary<Trait>("traits");
    AssetLibrary<TraitCategory> m_traitCategories = new AssetLibrary<TraitCategory>("traitcategories");
    AssetLibrary<ChallengeSet> m_challengeSets = new AssetLibrary<ChallengeSet>("challengesets");
    /// <summary>
    /// Three libraries share the GlobalBlackboardAsset type but read separate bundles.
    /// LoadModAssets watches these three to decide whether the global blackboards must be
    /// reinitialised.
    /// </summary>
    AssetLibrary<GlobalBlackboardAsset> m_challengeBlackboards = new AssetLibrary<GlobalBlackboardAsset>("challengebbs");
    AssetLibrary<GlobalBlackboardAsset> m_encounterBlackboards = new AssetLibrary<GlobalBlackboardAsset>("encounterbbs");
    AssetLibrary<GlobalBlackboardAsset> m_otherGlobalBlackboards = new AssetLibrary<GlobalBlackboardAsset>("otherglobalbbs");
    AssetLibrary<CardSet> m_cardSets = new AssetLibrary<CardSet>("cardsets");
    AssetLibrary<Addon> m_addons = new AssetLibrary<Addon>("addons");
    AssetLibrary<AddonSet> m_addonSets = new AssetLibrary<AddonSet>("addonsets");
    AssetLibrary<Spice> m_spices = new AssetLibrary<Spice>("spices");
    AssetLibrary<MapWall> m_mapWalls = new AssetLibrary<MapWall>("mapwalls");
    AssetLibrary<Scene> m_scenes = new AssetLibrary<Scene>("scenes");
    AssetLibrary<SceneSet> m_sceneSets = new AssetLibrary<SceneSet>("scenesets");
    AssetLibrary<MapLayoutSet> m_mapLayoutSets = new AssetLibrary<MapLayoutSet>("maplayoutsets");
    AssetLibrary<MapLayoutDefinition> m_mapLayoutDefinitions = new AssetLibrary<MapLayoutDefinition>("maplayoutdefinitions");
    AssetLibrary<DungeonDifficulty> m_dungeonDifficulties = new AssetLibrary<DungeonDifficulty>("dungeondifficulties");
    AssetLibrary<ChanceShuffleDifficulty> m_chanceShuffleDifficulties = new AssetLibrary<ChanceShuffleDifficulty>("chanceshuffledifficulties");
    AssetLibrary<WheelSpinDifficulty> m_wheelSpinDifficulties = new AssetLibrary<WheelSpinDifficulty>("wheelspindifficulties");
    AssetLibrary<PendulumSwingDifficulty> m_pendulumSwingDifficulties = new AssetLibrary<PendulumSwingDifficulty>("pendulumswingdifficulties");
    AssetLibrary<AIRef> m_aiRefs = new AssetLibrary<AIRef>("airefs");
    AssetLibrary<CreatureRef> m_creatureRefs = new AssetLibrary<CreatureRef>("creaturerefs");
    AssetLibrary<TrialOutcome> m_trialOutcomes = new AssetLibrary<TrialOutcome>("trialoutcomes");
    AssetLibrary<ShardType> m_shardTypes = new AssetLibrary<ShardType>("shardtypes");
    AssetLibrary<ChallengeStringLibrary> m_challengeStringLibraries = new AssetLibrary<ChallengeStringLibrary>("challengestringlibs");
    AssetLibrary<MusicSet> m_musicSets = new AssetLibrary<MusicSet>("musicsets");
    AssetLibrary<RuleChange> m_ruleChanges = new AssetLibrary<RuleChange>("rulechanges");

    /// <summary>
    /// Set only at the end of Start, so it never becomes true if the mod manager's load does not
    /// finish.
    /// </summary>
    bool m_assetsLoaded;

    public static AssetManager Instance
    {
        get { return m_instance; }
    }

    public AssetLibrary<Card> Cards
    {
        get { return m_cards; }
    }

    public AssetLibrary<CardMark> CardMarks
    {
        get { return m_cardMarks; }
    }

    public AssetLibrary<CardAppearance> CardAppearances
    {
        get { return m_cardAppearances; }
    }

    public AssetLibrary<TokenAppearance> TokenAppearances
    {
        get { return m_tokenAppearances; }
    }

    public AssetLibrary<Trait> Traits
    {
        get { return m_traits; }
    }

    public AssetLibrary<TraitCategory> TraitCategories
    {
        get { return m_traitCategories; }
    }

    public AssetLibrary<ChallengeSet> ChallengeSets
    {
        get { return m_challengeSets; }
    }

    public AssetLibrary<GlobalBlackboardAsset> ChallengeBlackboards
    {
        get { return m_challengeBlackboards; }
    }

    public AssetLibrary<GlobalBlackboardAsset> EncounterBlackboards
    {
        get { return m_encounterBlackboards; }
    }

    public AssetLibrary<GlobalBlackboardAsset> OtherGlobalBlackboards
    {
        get { return m_otherGlobalBlackboards; }
    }

    public AssetLibrary<CardSet> CardSets
    {
        get { return m_cardSets; }
    }

    public AssetLibrary<Addon> Addons
    {
        get { return m_addons; }
    }

    public AssetLibrary<AddonSet> AddonSets
    {
        get { return m_addonSets; }
    }

    public AssetLibrary<Spice> Spices
    {
        get { return m_spices; }
    }

    public AssetLibrary<MapWall> MapWalls
    {
        get { return m_mapWalls; }
    }

    public AssetLibrary<Scene> Scenes
    {
        get { return m_scenes; }
    }

    public AssetLibrary<SceneSet> SceneSets
    {
        get { return m_sceneSets; }
    }

    public AssetLibrary<MapLayoutSet> MapLayoutSets
    {
        get { return m_mapLayoutSets; }
    }

    public AssetLibrary<MapLayoutDefinition> MapLayoutDefinitions
    {
        get { return m_mapLayoutDefinitions; }
    }

    public AssetLibrary<DungeonDifficulty> DungeonDifficulties
    {
        get { return m_dungeonDifficulties; }
    }

    public AssetLibrary<ChanceShuffleDifficulty> ChanceShuffleDifficulties
    {
        get { return m_chanceShuffleDifficulties; }
    }

    public AssetLibrary<WheelSpinDifficulty> WheelSpinDifficulties
    {
        get { return m_wheelSpinDifficulties; }
    }

    public AssetLibrary<PendulumSwingDifficulty> PendulumSwingDifficulties
    {
        get { return m_pendulumSwingDifficulties; }
    }

    public AssetLibrary<AIRef> AIRefs
    {
        get { return m_aiRefs; }
    }

    public AssetLibrary<CreatureRef> CreatureRefs
    {
        get { return m_creatureRefs; }
    }

    public AssetLibrary<TrialOutcome> TrialOutcomes
    {
        get { return m_trialOutcomes; }
    }

    public AssetLibrary<ShardType> ShardTypes
    {
        get { return m_shardTypes; }
    }

    public AssetLibrary<ChallengeStringLibrary> ChallengeStringLibraries
    {
        get { return m_challengeStringLibraries; }
    }

    public AssetLibrary<MusicSet> MusicSets
    {
        get { return m_musicSets; }
    }

    public AssetLibrary<RuleChange> RuleChanges
    {
        get { return m_ruleChanges; }
    }

    public bool IsLoading
    {
        get { return !m_assetsLoaded; }
    }

    /// <summary>
    /// Fixed order used for loading, completing, bookmarking and reverting. A library that is not
    /// yielded here is never loaded and is ignored by bookmarks. Of two conflicting libraries, the
    /// one listed first completes first.
    /// </summary>
    IEnumerable<IAssetLibrary> AllAssetLibraries
    {
        get
        {
            yield return m_cards;
            yield return m_cardMarks;
            yield return m_cardAppearances;
            yield return m_tokenAppearances;
            yield return m_traits;
            yield return m_traitCategories;
            yield return m_challengeSets;
            yield return m_challengeBlackboards;            
            yield return m_encounterBlackboards;
            yield return m_otherGlobalBlackboards;          
            yield return m_cardSets;
            yield return m_addons;
            yield return m_addonSets;
            yield return m_spices;
            yield return m_mapWalls;
            yield return m_scenes;
            yield return m_sceneSets;
            yield return m_mapLayoutSets;
            yield return m_mapLayoutDefinitions;
            yield return m_dungeonDifficulties;
            yield return m_chanceShuffleDifficulties;
            yield return m_wheelSpinDifficulties;
            yield return m_pendulumSwingDifficulties;
            yield return m_aiRefs;
            yield return m_creatureRefs;
            yield return m_trialOutcomes;
            yield return m_shardTypes;
            yield return m_challengeStringLibraries;
            yield return m_musicSets;
            yield return m_ruleChanges;
        }
    }

    private void Awake()
    {
        m_instance = this;
    }

    private void OnDestroy()
    {
        m_instance = null;
    }

    /// <summary>
    /// Runs as a coroutine. It first polls every frame until AssetBundleManager exists and reports
    /// that it is initialised, because BeginLoad reads that manager's base URL.
    /// </summary>
    private IEnumerator Start()
    {
        DefaultAssetLoadContext load_context = new DefaultAssetLoadContext();

        // Wait for asset manager loading
        while (AssetBundleManager.Instance == null || !AssetBundleManager.Instance.IsInitialized())
            yield return null;

        yield return StartCoroutine(LoadAssets(load_context));

        // Bookmarks right after the base bundles load, so each later RevertToBookmark returns to
        // base content only, before any mods.
        SetBookmark();

        yield return StartCoroutine(ModManager.Instance.LoadMods());

        m_assetsLoaded = true;
    }

    /// <summary>
    /// Rebuilds the libraries as the base content plus the mods listed in the current profile's
    /// save slot, loaded in slot order. Each Mod serves as its own load context, so its bundle path
    /// and its replace rule decide where its bundles are read from and whether it can override
    /// entries.
    /// </summary>
    public IEnumerator LoadModAssets()
    {
        // Captured before the revert, because the revert clears the flags. It records whether the
        // blackboard libraries held changes from an earlier load that the revert is about to
        // discard.
        bool modified = m_challengeBlackboards.HasBeenModified || m_encounterBlackboards.HasBeenModified || m_otherGlobalBlackboards.HasBeenModified;

        // Find all mod files to load from the current profile
        RevertToBookmark();

        ModManager mod_manager = ModManager.Instance;
        SlotData saveSlotData = ProfileManager.Instance.SaveSlotData;

        if (saveSlotData != null && saveSlotData.Mods.Count > 0)
        {
            for (int i = 0; i < saveSlotData.Mods.Count; ++i)
            {
                ModData data = saveSlotData.Mods[i];
                Mod mod = mod_manager.GetMod(data.Name);

                if (mod != null)
                {
                    // Clears the flags from any earlier load before this one. Missing is set when
                    // any dependency name is absent from the slot's mod list; for example, a mod
                    // that depends on "A" in a slot holding only "B" becomes Missing. The mod is
                    // still loaded either way.
                    mod.Conflict = mod.Error = false;
                    mod.Missing = mod.ModDependencies.Any(d => !saveSlotData.Mods.Any(m => m.Name == d));

                    // Mods are loaded one after another, and each waits for all of its bundles
                    // before the next mod starts.
                    yield return StartCoroutine(LoadAssets(mod));
                }
            }
        }
              
        // Reinitialises the blackboards when they changed either before the revert or during this
        // load. Removing every blackboard mod therefore still triggers a refresh back to the base
        // data.
        if (modified || m_challengeBlackboards.HasBeenModified || m_encounterBlackboards.HasBeenModified || m_otherGlobalBlackboards.HasBeenModified)
        {
            GlobalBlackboardManager.Init();
        }
    }

    /// <summary>
    /// Starts every library's bundle load first so the loads overlap, then waits for each library
    /// in turn and completes it. Completion order, and so which asset wins a key, follows
    /// AllAssetLibraries.
    /// </summary>
    IEnumerator LoadAssets(IAssetLoadContext a_context)
    {
        foreach (IAssetLibrary library in AllAssetLibraries)
            library.BeginLoad(a_context);

        foreach (IAssetLibrary library in AllAssetLibraries)
        {
            while (library.IsLoading)
                yield return null;

            library.CompleteLoad(a_context);
        }
    }

    void SetBookmark()
    {
        foreach (IAssetLibrary library in AllAssetLibraries)
            library.SetBookmark();
    }

    /// <summary>
    /// Each library also resets its modified flag here, which is why LoadModAssets samples the
    /// blackboard flags before calling this.
    /// </summary>
    void RevertToBookmark()
    {
        foreach (IAssetLibrary library in AllAssetLibraries)
            library.RevertToBookmark();
    }
    public bool HasInstance
    {
        get { return m_instance != null; }
    }
}
