using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The card table as the boot scene and the asset bundles hold it: the card manager with its card
/// frame, the asset manager whose library holds the card prefabs, the deck manager and containers
/// with their layouts. Objects are made inactive, given their serialized fields, then activated.
/// </summary>
internal static class CardFixture
{
    /// <summary>What the project logged as errors and exceptions since the table was set up.</summary>
    public static readonly List<string> Errors = new List<string>();

    private static bool s_listening;

    public static void Fresh()
    {
        if (!s_listening)
        {
            s_listening = true;
            Application.logMessageReceived += (a_condition, a_stackTrace, a_type) =>
            {
                if (a_type == LogType.Error || a_type == LogType.Exception)
                {
                    Errors.Add(a_condition + "\n" + a_stackTrace);
                }
            };
        }
        // The last test's scene is torn down first: what it logs then is not this table's.
        TestEngine.Fresh();
        Errors.Clear();
    }

    /// <summary>
    /// A card prefab as the asset library holds it (made after Setup, it joins the library); the
    /// scene loader gives its unset fields their empty values when it next loads.
    /// </summary>
    public static T Prefab<T>(string a_id, System.Action<T> a_fields = null) where T : Card
    {
        GameObject gameObject = SceneLoader.Prefab(a_id);
        gameObject.AddComponent<MotionController>();
        gameObject.AddComponent<LocalStringLibrary>();
        T card = gameObject.AddComponent<T>();
        // The card kind's own data class, as its m_cardData field declares it.
        System.Type dataType = null;
        for (System.Type type = typeof(T); dataType == null; type = type.BaseType)
        {
            System.Reflection.FieldInfo field = type.GetField("m_cardData", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            dataType = field != null ? field.FieldType : null;
        }
        Fentera.Data.CardData data = (Fentera.Data.CardData)System.Activator.CreateInstance(dataType);
        data.Id = a_id;
        data.InstanceId = a_id + "-prefab";
        TestEngine.Set(card, "m_cardData", data);
        TestEngine.Set(card, "m_assetGuid", a_id + "-guid");
        TestEngine.Set(card, "m_appearanceLink", new CardAppearanceLink());
        TestEngine.Set(card, "m_rarityAppearanceLink", new Card.RarityAppearanceLink[0]);
        TestEngine.Set(card, "m_bespokeVoiceClips", new Card.BespokeVoiceClip[0]);
        if (a_fields != null)
        {
            a_fields(card);
        }
        if (AssetManager.Instance != null)
        {
            AssetManager.Instance.Cards.Add(card);
        }
        return card;
    }

    /// <summary>
    /// A container at a_position that lays its cards out a_spacing apart; a_visibleCount above 0
    /// shows only that many cards from the top.
    /// </summary>
    public static CardContainer Container(string a_name, Vector3 a_position, float a_spacing = 1f, int a_visibleCount = 0, System.Action<CardContainer> a_fields = null)
    {
        GameObject layoutPrefab = EngineLoop.CreatePrefab(a_name + "Layout");
        CardContainerLayout layout = layoutPrefab.AddComponent<CardContainerLayout>();
        TestEngine.Set(layout, "m_spacing", new Vector3(a_spacing, 0f, 0f));
        TestEngine.Set(layout, "m_visibleCount", a_visibleCount);

        GameObject gameObject = new GameObject(a_name);
        gameObject.SetActive(false);
        gameObject.transform.position = a_position;
        CardContainer container = gameObject.AddComponent<CardContainer>();
        TestEngine.Set(container, "m_layoutPrefab", layout);
        if (a_fields != null)
        {
            a_fields(container);
        }
        gameObject.SetActive(true);
        return container;
    }

    /// <summary>
    /// The card manager as the boot scene holds it (the start's Boot.CardManager), loaded.
    /// </summary>
    public static CardManager Manager()
    {
        CardManager manager = Boot.CardManager();
        SceneLoader.Load();
        return manager;
    }

    /// <summary>The deck manager with the named containers set, as the table scene holds it.</summary>
    public static DeckManager Decks(params object[] a_fieldsAndContainers)
    {
        GameObject gameObject = new GameObject("DeckManager");
        gameObject.SetActive(false);
        DeckManager decks = gameObject.AddComponent<DeckManager>();
        for (int i = 0; i < a_fieldsAndContainers.Length; i += 2)
        {
            TestEngine.Set(decks, (string)a_fieldsAndContainers[i], a_fieldsAndContainers[i + 1]);
        }
        gameObject.SetActive(true);
        return decks;
    }

    /// <summary>The player, its stats from no challenge, then at a_health of as much maximum health.</summary>
    public static Player Player(float a_health)
    {
        GameObject gameObject = new GameObject("Player");
        gameObject.SetActive(false);
        Player player = gameObject.AddComponent<Player>();
        gameObject.SetActive(true);
        // The player's looks load from asset bundles, which the table has not: they stay off.
        player.GetComponent<PlayerCustomisation>().enabled = false;
        player.MaxHealth.Init(new ModifiableFloat(a_health));
        player.Health.Init(a_health);
        return player;
    }

    /// <summary>The profile manager playing a new profile in the first slot.</summary>
    public static void Profile()
    {
        new GameObject("ProfileManager").AddComponent<ProfileManager>().SetPlayerProfile(0);
    }

    /// <summary>A fresh table with a card manager and an asset manager whose card library is empty.</summary>
    public static void Setup()
    {
        Fresh();
        Manager();
        new GameObject("AssetManager").AddComponent<AssetManager>();
    }

    public static List<Card> Create(Card a_prefab, CardContainer a_container, int a_count)
    {
        List<Card> cards = new List<Card>();
        for (int i = 0; i < a_count; i++)
        {
            cards.Add(Card.Create(a_prefab, a_container));
        }
        return cards;
    }

    /// <summary>Runs frames for a_seconds of game time.</summary>
    public static void Run(float a_seconds)
    {
        EngineLoop.RunFrames(Mathf.CeilToInt(a_seconds / EngineLoop.FrameTime) + 1);
    }
}
