using System.IO;
using UnityEngine;

/// <summary>
/// What the boot loads from asset bundles, in its plainest form, registered with the bundle
/// stand-in (AssetBundle.RegisterAsset) in the folder that AssetBundleManager reads
/// (StreamingAssets/&lt;platform&gt;/): the manifest, without which the manager never counts as
/// initialised, and blank placeholders for the art that the start screen preloads (the player's
/// gender sets, with the ethnicity (and its head model), style and colour sets and the
/// customisation animator controller they link to, and the default armour's models),
/// all in one bundle named "placeholders", a blank paid add-on for the start screen's store, in the
/// add-ons' bundle, a blank card for the player's initial deck, in the cards' bundle, and a blank
/// trait for the card manager's common card traits, in the traits' bundle. No game content: the
/// sets link to blank objects.
/// </summary>
public static class BundlePlaceholders
{
    public const string BundleName = "placeholders";

    public const string MaleGenderSet = BundleName + ":gender_set_male";
    public const string FemaleGenderSet = BundleName + ":gender_set_female";

    private const string k_ethnicitySet = BundleName + ":ethnicity_set";
    private const string k_styleSet = BundleName + ":style_set";
    private const string k_colourSet = BundleName + ":colour_set";
    private const string k_armourModel = BundleName + ":armour_model";
    private const string k_animatorController = BundleName + ":animator_controller";

    /// <summary>
    /// The asset manager's bundle of add-ons, and the blank add-on in it.
    /// </summary>
    private const string k_addonSetBundle = "addonsets";
    private const string k_addonSet = "addon_placeholder";

    /// <summary>
    /// The asset manager's bundle of cards, and the blank card in it.
    /// </summary>
    private const string k_cardBundle = "cards";
    public const string InitialCard = "card_placeholder";

    /// <summary>
    /// The asset manager's bundle of traits, and the blank trait in it (a trait's id is its name).
    /// </summary>
    private const string k_traitBundle = "traits";
    public const string CommonTrait = "trait_placeholder";

    /// <summary>
    /// The start screen preloads style 1 of each gender set, so a set has two styles.
    /// </summary>
    private const int k_styleCount = 2;

    /// <summary>
    /// The bundle folder of AssetBundleManager: StreamingAssets/Windows, OSX or Linux.
    /// </summary>
    private static string BundleFolder
    {
        get
        {
            string platform;
            switch (Application.platform)
            {
                case RuntimePlatform.WindowsPlayer:
                    platform = "Windows";
                    break;
                case RuntimePlatform.OSXPlayer:
                    platform = "OSX";
                    break;
                default:
                    platform = "Linux";
                    break;
            }
            return Path.Combine(Application.streamingAssetsPath, platform);
        }
    }

    public static void Register()
    {
        // The manifest is the asset "AssetBundleManifest" of the bundle named after the platform.
        string folder = BundleFolder;
        AssetBundle.RegisterAsset(Path.Combine(folder, Path.GetFileName(folder)), "AssetBundleManifest", new AssetBundleManifest());

        PlayerEthnicitySet ethnicitySet = RegisterPrefab<PlayerEthnicitySet>(k_ethnicitySet);
        SceneLoader.Set(ethnicitySet, "m_headModelPrefab", SceneLoader.Add<Model>(SceneLoader.Prefab("HeadModel")));
        RegisterPrefab<PlayerStyleSet>(k_styleSet);
        RegisterPrefab<PlayerColourSet>(k_colourSet);
        RegisterPrefab<Model>(k_armourModel);
        AssetBundle.RegisterAsset(Path.Combine(BundleFolder, BundleName), AssetName(k_animatorController), new RuntimeAnimatorController());
        RegisterGenderSet(MaleGenderSet);
        RegisterGenderSet(FemaleGenderSet);
        RegisterAddonSet();
        RegisterInitialCard();
        Trait trait = SceneLoader.Add<Trait>(SceneLoader.Prefab(CommonTrait));
        SceneLoader.Set(trait, "m_assetGuid", CommonTrait);
        AssetBundle.RegisterAsset(BundleFile(k_traitBundle), CommonTrait, trait.gameObject);
    }

    /// <summary>
    /// A blank paid add-on (no content, no texts; its store product is not owned), in the bundle
    /// that the asset manager loads the add-ons from.
    /// </summary>
    private static void RegisterAddonSet()
    {
        string bundle = BundleFile(k_addonSetBundle);
        AddonSet addonSet = SceneLoader.Add<AddonSet>(SceneLoader.Prefab(k_addonSet));
        SceneLoader.Set(addonSet, "m_assetGuid", k_addonSet);
        AssetBundle.RegisterAsset(bundle, k_addonSet, addonSet.gameObject);
    }

    /// <summary>
    /// A blank card (a utility card with no modifier, its motion controller and its string
    /// library, empty), in the bundle that the asset manager loads the cards from; a card's id is
    /// its data's.
    /// </summary>
    private static void RegisterInitialCard()
    {
        UtilityCard card = SceneLoader.Add<UtilityCard>(SceneLoader.Prefab(InitialCard));
        SceneLoader.Add<MotionController>(card.gameObject);
        SceneLoader.Add<LocalStringLibrary>(card.gameObject);
        SceneLoader.Set(card, "m_cardData", new Fentera.Data.CardData { Id = InitialCard });
        SceneLoader.Set(card, "m_assetGuid", InitialCard);
        AssetBundle.RegisterAsset(BundleFile(k_cardBundle), InitialCard, card.gameObject);
    }

    /// <summary>
    /// The path of one of the asset manager's bundles. The asset manager loads a bundle only when
    /// its file is there, so an empty file stands for it.
    /// </summary>
    private static string BundleFile(string a_bundleName)
    {
        string bundle = Path.Combine(BundleFolder, a_bundleName);
        if (!File.Exists(bundle))
        {
            Directory.CreateDirectory(BundleFolder);
            File.WriteAllBytes(bundle, new byte[0]);
        }
        return bundle;
    }

    /// <summary>
    /// A blank armour whose models (male and female) are the placeholder model.
    /// </summary>
    public static Armour DefaultArmour()
    {
        Armour armour = SceneLoader.Add<Armour>(SceneLoader.Prefab("DefaultArmour"));
        SceneLoader.Set(armour, "m_maleModel", k_armourModel);
        SceneLoader.Set(armour, "m_femaleModel", k_armourModel);
        return armour;
    }

    private static void RegisterGenderSet(string a_link)
    {
        PlayerGenderSet genderSet = RegisterPrefab<PlayerGenderSet>(a_link);
        string[] ethnicitySets = new string[System.Enum.GetValues(typeof(PlayerEthnicity)).Length];
        for (int i = 0; i < ethnicitySets.Length; i++)
        {
            ethnicitySets[i] = k_ethnicitySet;
        }
        string[] styleSets = new string[k_styleCount];
        for (int i = 0; i < styleSets.Length; i++)
        {
            styleSets[i] = k_styleSet;
        }
        SceneLoader.Set(genderSet, "m_ethnicitySets", ethnicitySets);
        SceneLoader.Set(genderSet, "m_styleSets", styleSets);
        SceneLoader.Set(genderSet, "m_colourSets", new string[] { k_colourSet });
        SceneLoader.Set(genderSet, "m_customisationAnimatorController", k_animatorController);
    }

    /// <summary>
    /// A prefab holding a bare T, registered under the link's bundle and asset name.
    /// </summary>
    private static T RegisterPrefab<T>(string a_link) where T : Component
    {
        T component = SceneLoader.Add<T>(SceneLoader.Prefab(AssetName(a_link)));
        AssetBundle.RegisterAsset(Path.Combine(BundleFolder, BundleName), AssetName(a_link), component.gameObject);
        return component;
    }

    private static string AssetName(string a_link)
    {
        return AssetBundleManager.RefToAsset(a_link);
    }
}
