using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Fentera.Data;
using Fentera.Platform;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The game past its start screen: the card table scene ("card_table" of the bundle "cardtable",
/// the default of CardTableLoader.m_cardTableScenes), whose game objects are built in code as it
/// first loads, the game's content registered in the bundles that the asset manager loads its
/// libraries from, and the profile file as an earlier session saved it. The game is booted as the
/// start boots it (Boot) and enters the table through its own states, from the start screen's New
/// Game or Continue. Art is missing: a model is a bare object with a renderer and a collider. What
/// the game logs as an error or an exception past the start screen fails the test.
/// </summary>
internal static class CardTableScene
{
    public const string SceneName = "card_table";

    /// <summary>
    /// The asset id of the pendulum's swing at every difficulty (in the bundle of the asset
    /// manager's pendulum swing difficulties, where a run that swings it registers it).
    /// </summary>
    public const string PendulumDifficulty = "pendulum_swing";
    private const string k_sceneBundle = "cardtable";

    private static readonly List<string> s_errors = new List<string>();
    private static AssetBundleTests.BundleFolder s_bundles;
    private static CardMark s_dealerMark;
    private static HealthStatCard s_healthCard;
    private static Action<GameObject> s_tableParts;

    static CardTableScene()
    {
        Application.logMessageReceived += (a_condition, a_stackTrace, a_type) =>
        {
            if (a_type == LogType.Exception || a_type == LogType.Error)
            {
                s_errors.Add(a_condition + "\n" + a_stackTrace);
            }
        };
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    /// <summary>
    /// A fresh engine on a machine whose profile file holds a_collection (none when null), as an
    /// earlier session saved it.
    /// </summary>
    internal static void Fresh(ProfileCollectionData a_collection)
    {
        NextSession();
        File.Delete(Path.Combine(Application.persistentDataPath, ProfileUtils.PlayerProfileName + ".profile"));
        if (a_collection != null)
        {
            SaveProfile(a_collection);
        }
    }

    /// <summary>
    /// The profile file holding a_collection, as a session saves it; the game is started again.
    /// </summary>
    internal static void SaveProfile(ProfileCollectionData a_collection)
    {
        IPlatform platform = PlatformLocator.GetCurrentPlatform();
        platform.SaveProfileAsync(a_collection);
        RunUntil(() => !platform.PerformingAsyncIO);
        NextSession();
    }

    /// <summary>
    /// The game started again on the same machine: a fresh engine (and the game's statics as a new
    /// process has them), the files kept; a bundle folder of its own, holding the card table's
    /// scene, the dealer's card mark and the player's health card, where the test registers the
    /// content it needs.
    /// </summary>
    internal static void NextSession()
    {
        TestEngine.Fresh();
        s_errors.Clear();
        s_tableParts = null;
        s_bundles = new AssetBundleTests.BundleFolder();
        s_bundles.Register(k_sceneBundle, "Assets/Scenes/" + SceneName + ".unity", EngineLoop.CreatePrefab(SceneName), true);
        // The mark of the cards the dealer deals, in the bundle of the asset manager's card marks.
        s_dealerMark = (CardMark)ScriptableObject.CreateInstance(typeof(CardMark));
        s_dealerMark.name = "DealerMark";
        SceneLoader.Set(s_dealerMark, "m_id", "DealerMark");
        SceneLoader.Set(s_dealerMark, "m_assetGuid", "DealerMark-guid");
        s_bundles.Register("cardmarks", "DealerMark", s_dealerMark, true);
        // The player's health card, which the table's stat hand holds, in the cards' bundle.
        s_healthCard = CardPrefab<HealthStatCard>("health", c => c.gameObject.AddComponent<MultiColourCardTemplateFillArtConfig>());
    }

    /// <summary>
    /// Puts the asset into the bundle that the asset manager loads its library from (the bundle's
    /// file is there, as the build writes it).
    /// </summary>
    internal static T Content<T>(string a_library, T a_asset) where T : Component
    {
        s_bundles.Register(a_library, a_asset.name, a_asset.gameObject, true);
        return a_asset;
    }

    /// <summary>
    /// Puts the asset into a bundle that the game loads it from by its link; returns the link.
    /// </summary>
    internal static string Bundle(string a_bundle, string a_asset, UnityEngine.Object a_object)
    {
        s_bundles.Register(a_bundle, a_asset, a_object);
        return a_bundle + ":" + a_asset;
    }

    /// <summary>
    /// Boots the game as the start does and runs it to its start screen's menu; what it logs from
    /// then on fails the test.
    /// </summary>
    internal static void Boot()
    {
        global::Boot.Build();
        Assert.True(global::Boot.RunToStartScreen(3600));
        UISelection selection = UISelectionManager.GetSelection(SelectionCategory.Main);
        for (int i = 0; i < 600 && (selection.HoveredObject == null || !selection.HoveredObject.IsValid); i++)
        {
            EngineLoop.RunFrame();
        }
        Assert.True(selection.HoveredObject != null, string.Join("\n", s_errors));
        s_errors.Clear();
    }

    /// <summary>
    /// The start screen's button of that name pressed as a player presses it: Down (S) until it
    /// is hovered, then Return.
    /// </summary>
    internal static void Choose(string a_button)
    {
        UISelection selection = UISelectionManager.GetSelection(SelectionCategory.Main);
        for (int i = 0; i < 10 && selection.HoveredObject.name != a_button; i++)
        {
            Press(p => InControl.InputManager.SetKeyPressed(InControl.Key.S, p));
        }
        Assert.Equal(a_button, selection.HoveredObject.name);
        Press(p => Input.SetKey(KeyCode.Return, p));
    }

    /// <summary>
    /// More of the table's game objects, which a test's run reaches: a_parts builds them (under
    /// the table's root, which it is given) as the table first loads, before it is loaded.
    /// </summary>
    internal static void AddToTable(Action<GameObject> a_parts)
    {
        s_tableParts += a_parts;
    }

    /// <summary>
    /// From the attract screen that GameState_Start leads a player between runs to, its button
    /// pressed (a key shows the hover on it, Return presses it): the challenge map.
    /// </summary>
    internal static void ToChallengeMap()
    {
        UISelection selection = UISelectionManager.GetSelection(SelectionCategory.Main);
        AttractScreen attract = null;
        RunUntil(() => (attract = UnityEngine.Object.FindObjectOfType<AttractScreen>()) != null && selection.SelectedGroup == attract.Selectable.Group && attract.Selectable.IsValid, 30f);
        Press(p => InControl.InputManager.SetKeyPressed(InControl.Key.S, p));
        Assert.Same(attract.Selectable, selection.HoveredObject);
        Press(p => Input.SetKey(KeyCode.Return, p));
        RunUntil(() => Game.Instance.ActiveGameState is GameState_ChallengeMap);
    }

    /// <summary>
    /// A button meant for the mouse (the nav bar's) clicked: the pointer on it (the interface
    /// camera's hovered object: the stand-in has no pointer to move), Mouse0 pressed and let go.
    /// </summary>
    internal static void PointAndClick(Component a_button)
    {
        UICamera.hoveredObject = a_button.gameObject;
        Press(p => Input.SetKey(KeyCode.Mouse0, p));
    }

    /// <summary>
    /// A key pressed for a frame, as a player presses it: the navigation keys through InControl,
    /// Return and Escape through the engine's input, which the interface camera sends to the
    /// hovered button.
    /// </summary>
    internal static void Press(Action<bool> a_key)
    {
        a_key(true);
        EngineLoop.RunFrame();
        a_key(false);
        EngineLoop.RunFrames(2);
    }

    /// <summary>
    /// A profile collection whose first slot holds a_profile, with the player's initial deck (the
    /// start's blank card) that the profile update gave it.
    /// </summary>
    internal static ProfileCollectionData Collection(ProfileData a_profile)
    {
        a_profile.DeckCardSetData.CardData.Add(new CardData { Id = BundlePlaceholders.InitialCard });
        ProfileCollectionData collection = new ProfileCollectionData { MostRecentSlot = 0 };
        collection.Slots.Add(new SlotData { ProfileData = a_profile });
        collection.Slots.Add(new SlotData());
        collection.Slots.Add(new SlotData());
        return collection;
    }

    /// <summary>
    /// Runs frames until a_done, failing after a_seconds (file work runs on a worker thread) or on
    /// an error the game logs.
    /// </summary>
    internal static void RunUntil(Func<bool> a_done, float a_seconds = 10f)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(a_seconds);
        while (!a_done())
        {
            AssertNoErrors();
            Assert.True(DateTime.UtcNow < end, "timed out");
            EngineLoop.RunFrame();
            Thread.Sleep(0);
        }
        AssertNoErrors();
    }

    /// <summary>
    /// A card prefab of kind T with the asset id a_id, in the bundle of the asset manager's cards.
    /// </summary>
    internal static T CardPrefab<T>(string a_id, Action<T> a_setFields = null) where T : Card
    {
        return Content("cards", CardFixture.Prefab<T>(a_id, a_setFields));
    }

    /// <summary>
    /// An encounter card prefab in the bundle of the asset manager's cards.
    /// </summary>
    internal static EncounterCard EncounterCardPrefab(string a_id, Action<EncounterCard> a_setFields = null)
    {
        return CardPrefab(a_id, a_setFields);
    }

    /// <summary>
    /// A companion card prefab whose spawner brings a companion of a_type; its AI's ref in the
    /// bundle of the asset manager's AI refs.
    /// </summary>
    internal static CompanionCard CompanionCardPrefab(string a_id, CompanionType a_type)
    {
        AIRef companionRef = Content("airefs", AdventureScene.Prefab<AIRef>(a_id + "_ref", r =>
        {
            TestEngine.Set(r, "m_assetId", a_id + "_ref");
            TestEngine.Set(r, "m_assetGuid", "guid-" + a_id + "_ref");
            TestEngine.Set(r.gameObject.AddComponent<CompanionRef>(), "m_companionType", a_type);
        }));
        AISpawner.Template template = new AISpawner.Template();
        AIRefLink link = new AIRefLink();
        link.Set(companionRef);
        TestEngine.Set(template, "m_refLink", link);
        AISpawner spawner = AdventureScene.Prefab<AISpawnerSimple>(a_id + " spawner", sp => TestEngine.Set(sp, "m_templates", new[] { template }));
        return CardPrefab<CompanionCard>(a_id, c => TestEngine.Set(c, "m_aiSpawner", spawner));
    }

    /// <summary>
    /// A challenge card prefab, in the bundle of the asset manager's cards, whose challenge plays
    /// a_dungeon and fills the slots dealt without a card from a_fallback; by default, a dungeon
    /// of one level of two slots, the entry and an encounter's, both its entrance card, which is
    /// the fallback. a_setFields sets the challenge's other fields.
    /// </summary>
    internal static ChallengeCard ChallengeCardPrefab(string a_id, bool a_scored = false, Dungeon a_dungeon = null, CardSet a_fallback = null, Action<Challenge> a_setFields = null)
    {
        if (a_dungeon == null)
        {
            EncounterCard entrance = EncounterCardPrefab(a_id + "_entrance");
            a_dungeon = DungeonPrefab(a_id, entrance, new MapLayoutData
            {
                GridWidth = 2,
                GridHeight = 1,
                SlotData = new[]
                {
                    new MapSlotData { X = 0, Y = 0, AllowedCategories = MapLayoutSlot.Category.Unmarked },
                    new MapSlotData { X = 1, Y = 0, AllowedCategories = MapLayoutSlot.Category.Encounter },
                },
            });
            a_fallback = AdventureScene.Prefab<CardSet>("Fallback " + a_id, f => TestEngine.Set(f, "m_cardLinks", new List<CardLink> { new CardLink(entrance) }));
        }
        Challenge challenge = AdventureScene.Prefab<Challenge>("Challenge " + a_id, c =>
        {
            TestEngine.Set(c, "m_data", new ChallengeData { Id = a_id });
            TestEngine.Set(c, "m_dungeonPrefab", a_dungeon);
            TestEngine.Set(c, "m_localFallbackCardSets", new List<CardSet> { a_fallback });
            if (a_setFields != null)
            {
                a_setFields(c);
            }
        });
        return CardPrefab<ChallengeCard>(a_id, c =>
        {
            TestEngine.Set(c, "m_challengePrefab", challenge);
            TestEngine.Set(c, "m_isScored", a_scored);
        });
    }

    /// <summary>
    /// A dungeon prefab entered at a_entrance, of one level laid out as a_layout (its one layout
    /// definition, in a layout set, each in the bundle of its library).
    /// </summary>
    internal static Dungeon DungeonPrefab(string a_id, EncounterCard a_entrance, MapLayoutData a_layout, Action<Dungeon> a_setFields = null)
    {
        MapLayoutDefinition definition = Content("maplayoutdefinitions", AdventureScene.Prefab<MapLayoutDefinition>("Layout " + a_id, d =>
        {
            TestEngine.Set(d, "m_id", "Layout " + a_id);
            TestEngine.Set(d, "m_assetGuid", "guid-Layout " + a_id);
            TestEngine.Set(d, "m_data", a_layout);
        }));
        MapLayoutSet layoutSet = Content("maplayoutsets", AdventureScene.Prefab<MapLayoutSet>("Layouts " + a_id, l =>
        {
            TestEngine.Set(l, "m_id", "Layouts " + a_id);
            TestEngine.Set(l, "m_assetGuid", "guid-Layouts " + a_id);
            MapLayoutSet.Entry entry = new MapLayoutSet.Entry();
            entry.Definition = definition;
            l.Entries.Add(entry);
        }));
        return AdventureScene.Prefab<Dungeon>("Dungeon " + a_id, d =>
        {
            TestEngine.Set(d, "m_entranceCardLink", new CardLink(a_entrance));
            TestEngine.Set(d, "m_mapLayoutSetLinks", new List<MapLayoutSetLink> { new MapLayoutSetLink(layoutSet) });
            if (a_setFields != null)
            {
                a_setFields(d);
            }
        });
    }

    /// <summary>
    /// A run of the challenge "first" in progress, saved in a_profile: on the first level (of two
    /// slots), the player on its first slot, in good health and fed.
    /// </summary>
    internal static SaveData SavedRun(ProfileData a_profile)
    {
        SaveData run = new SaveData
        {
            ChallengeCardData = new CardData { Id = "first" },
            ChallengeSaveData = new ChallengeSaveData
            {
                ChallengeSet = "ChallengeSet_Game",
                DungeonData = new DungeonData(),
                AdventuresTrackingData = new AdventuresTrackingData(),
                ShopData = new ShopData(),
            },
            MapData = new MapData { ExitSlotIndex = 1 },
        };
        MapLayoutData level = new MapLayoutData
        {
            GridWidth = 2,
            GridHeight = 1,
            SlotData = new[]
            {
                new MapSlotData { X = 0, Y = 0, AllowedCategories = MapLayoutSlot.Category.Encounter },
                new MapSlotData { X = 1, Y = 0, AllowedCategories = MapLayoutSlot.Category.Transition },
            },
        };
        run.ChallengeSaveData.DungeonData.DungeonLevelData.Add(new DungeonLevelData { MapLayoutData = level });
        run.PlayerData.MaxHealth = 50f;
        run.PlayerData.Health = 50f;
        run.PlayerData.Food = 5;
        a_profile.SaveData = run;
        return run;
    }

    /// <summary>
    /// The game's challenge set, in the bundle of the asset manager's challenge sets: one tier of a_challenges.
    /// </summary>
    internal static ChallengeSet ChallengeSet(params ChallengeCard[] a_challenges)
    {
        ChallengeSet set = AdventureScene.Prefab<ChallengeSet>("ChallengeSet_Game", s =>
        {
            TestEngine.Set(s, "m_id", "ChallengeSet_Game");
            TestEngine.Set(s, "m_assetGuid", "guid-ChallengeSet_Game");
            ChallengeTier tier = SceneLoader.Add<ChallengeTier>(s.gameObject, "Tier 0");
            TestEngine.Set(tier, "m_challengeCardPrefabs", new List<ChallengeCard>(a_challenges));
            s.ChallengeTiers.Add(tier);
        });
        return Content("challengesets", set);
    }

    /// <summary>
    /// A bare model: a renderer, a collider and an animator with no clips.
    /// </summary>
    private static Model ModelPrefab(string a_name)
    {
        return AdventureScene.Prefab<Model>(a_name, AddModelParts);
    }

    /// <summary>
    /// A bare model of the scene's, on a child of a_prop.
    /// </summary>
    private static Model Model(GameObject a_prop)
    {
        Model model = SceneLoader.Add<Model>(a_prop, "Model");
        AddModelParts(model);
        return model;
    }

    private static void AddModelParts(Model a_model)
    {
        a_model.gameObject.AddComponent<MeshRenderer>();
        a_model.gameObject.AddComponent<BoxCollider>();
        a_model.gameObject.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController();
    }

    /// <summary>
    /// A token appearance asset in the bundle of the asset manager's token appearances.
    /// </summary>
    internal static TokenAppearance TokenAppearance(string a_id)
    {
        Model model = ModelPrefab("token model");
        TokenAppearance appearance = AdventureScene.Prefab<TokenAppearance>(a_id, a =>
        {
            TestEngine.Set(a, "m_id", a_id);
            TestEngine.Set(a, "m_assetGuid", "guid-" + a_id);
            TestEngine.Set(a, "m_modelPrefab", model);
        });
        return Content("tokenappearances", appearance);
    }

    /// <summary>
    /// A token add-on, in the bundle of the asset manager's add-ons: its token rewards
    /// a_data, once a_required are completed.
    /// </summary>
    internal static TokenAddon TokenAddon(string a_name, TokenAppearance a_appearance, Token.Data a_data, params ChallengeCard[] a_required)
    {
        TokenAddon addon = AdventureScene.Prefab<TokenAddon>(a_name, a =>
        {
            TestEngine.Set(a, "m_assetGuid", "guid-" + a_name);
            TestEngine.Set(a, "m_requiredChallenges", new List<ChallengeCard>(a_required));
            TokenOwner owner = a.gameObject.AddComponent<TokenOwner>();
            TestEngine.Set(owner, "m_tokenDataCollection", new List<Token.Data> { a_data });
            owner.AppearancePrefab = a_appearance;
        });
        return Content("addons", addon);
    }

    /// <summary>
    /// A free add-on set of a_addons, in the bundle of the asset manager's add-on sets.
    /// </summary>
    internal static AddonSet FreeAddonSet(params Addon[] a_addons)
    {
        AddonSet addonSet = AdventureScene.Prefab<AddonSet>("free_addons", s =>
        {
            TestEngine.Set(s, "m_assetGuid", "guid-free_addons");
            TestEngine.Set(s, "m_addonSetType", global::AddonSet.AddonType.Free);
            TestEngine.Set(s, "m_addons", new List<Addon>(a_addons));
        });
        return Content("addonsets", addonSet);
    }

    /// <summary>
    /// A token's reward: a_card added to the player's deck, under a_text of a_library.
    /// </summary>
    internal static Token.Data Reward(Card a_card, StringLink a_text, LocalStringLibrary a_library)
    {
        Token.Data data = new Token.Data { Text = a_text, Library = a_library };
        CardRewards.Entry entry = new CardRewards.Entry { Target = CardRewards.TargetType.Deck };
        entry.Card = a_card;
        data.Rewards.Add.Add(entry);
        return data;
    }

    /// <summary>
    /// The card table scene as the engine loads it (GameState_Profile loads it from its bundle,
    /// and a fight unloads it and loads it back): the table's environment, which is art, missing.
    /// The game's objects of the table (BuildTable) are built as it first loads, in the boot
    /// scene, where they stay while a fight unloads the table's scene.
    /// </summary>
    private static void OnSceneLoaded(UnityEngine.SceneManagement.Scene a_scene, LoadSceneMode a_mode)
    {
        if (a_scene.name != SceneName || DeckManager.Instance != null)
        {
            return;
        }
        UnityEngine.SceneManagement.Scene active = SceneManager.GetActiveScene();
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(global::Boot.BootSceneName));
        BuildTable();
        SceneLoader.Load();
        SceneManager.SetActiveScene(active);
    }

    /// <summary>
    /// The game's objects of the card table: the table's menus (the map's, the encounters', the end of
    /// run's and the scoreboard, the tokens'), the decks and hands with the reward display, the
    /// map, the encounter panel, the challenge map, the sweep of the table, the token bowl and
    /// its floater, the equipment stats, the 3D interface's card choice and zoom, the shop's
    /// interface, the cameras, the dealer, the voice, the introduction, the 2D interface with its
    /// nav bar, card panel and inventory screen, and the events. The boot scenes' objects link
    /// to what they reach of the table (the menu manager's menus, the 3D interface's parts, the
    /// game states' menus): the start leaves those links unset, its boot reaching no table, and
    /// they are set here, as the scenes hold them, before the game reads them.
    /// </summary>
    private static void BuildTable()
    {
        CardContainerLayout layout = SceneLoader.Add<CardContainerLayout>(SceneLoader.Prefab("Layout"));
        SceneLoader.Set(layout, "m_layoutModel", SceneLoader.Add<CardContainerLayoutModel>(layout.gameObject, "Model"));
        LimitCardContainerLayout limitLayout = SceneLoader.Add<LimitCardContainerLayout>(SceneLoader.Prefab("LimitLayout"));
        SceneLoader.Set(limitLayout, "m_layoutModel", SceneLoader.Add<CardContainerLayoutModel>(limitLayout.gameObject, "Model"));
        AltCardBrowserLayout browserLayout = SceneLoader.Add<AltCardBrowserLayout>(SceneLoader.Prefab("BrowserLayout"));
        UILabel valuePrefab = SceneLoader.Add<UILabel>(SceneLoader.Prefab("ShopValue"));
        PlayerCounter counterPrefab = SceneLoader.Add<PlayerCounter>(SceneLoader.Prefab("PlayerCounter"));
        MapLayoutSlot slotPrefab = SceneLoader.Add<MapLayoutSlot>(SceneLoader.Prefab("MapLayoutSlot"));
        SceneLoader.Add<UISelectable>(slotPrefab.gameObject);
        SceneLoader.Add<SimplePathNode>(slotPrefab.gameObject);
        SceneLoader.Set(slotPrefab, "m_layoutPrefab", layout);
        TokenNode nodePrefab = SceneLoader.Add<TokenNode>(SceneLoader.Prefab("TokenNode"));
        SceneLoader.Set(nodePrefab, "m_model", SceneLoader.Add<Model>(nodePrefab.gameObject));
        SceneLoader.Add<Animator>(nodePrefab.gameObject);
        SceneLoader.Set(nodePrefab, "m_AnimationTransform", nodePrefab.transform);

        GameObject menus = SceneLoader.Root("Menus");
        MenuManager menuManager = MenuManager.Instance;
        SceneLoader.Set(menuManager, "m_mapMenu", Menu(menus, "MapMenu"));
        SceneLoader.Set(menuManager, "m_encounterMenu", Menu(menus, "EncounterMenu"));
        foreach (string minigameMenu in new[] { "m_diceTaskMenu", "m_wheelMenu", "m_pendulumMenu" })
        {
            SceneLoader.Set(menuManager, minigameMenu, Menu(menus, minigameMenu));
        }
        SceneLoader.Set(menuManager, "m_endRunMenuManager", SceneLoader.Add<EndRunMenuManager>(menus, "EndRunMenuManager"));
        Menu postMenu = Menu(menus, "PostMenu");
        Menu forfeitMenu = Menu(menus, "ForfeitMenu");
        EndRunMenu forfeit = SceneLoader.Add<EndRunMenu>(forfeitMenu.gameObject);
        SceneLoader.Set(forfeit, "m_titleLabel", Label(forfeitMenu.gameObject, "Title"));
        SceneLoader.Set(forfeit, "m_subtitleLabel", Label(forfeitMenu.gameObject, "Subtitle"));
        Menu scoreMenu = Menu(menus, "ScoreMenu");
        SceneLoader.Set(menuManager, "m_scoreMenu", scoreMenu);
        UIScoreDisplay scoreboard = SceneLoader.Add<UIScoreDisplay>(scoreMenu.gameObject, "Scoreboard");
        UISelectableGroup scoreButtons = SceneLoader.Add<UISelectableGroup>(scoreboard.gameObject, "Buttons");
        SceneLoader.Set(scoreboard, "m_selectableGroup", scoreButtons);
        string[] scoreButtonFields = { "m_continueButton", "m_restartButton", "m_companionButton" };
        for (int i = 0; i < scoreButtonFields.Length; i++)
        {
            SceneLoader.Set(scoreboard, scoreButtonFields[i], Widgets.Button(scoreButtons.gameObject, scoreButtonFields[i], i));
        }
        foreach (string label in new[] { "m_scoreLabel", "m_bestScoreLabel", "m_companionLabel" })
        {
            SceneLoader.Set(scoreboard, label, Label(scoreboard.gameObject, label));
        }
        SceneLoader.Set(scoreboard, "m_background", SceneLoader.Child(scoreboard.gameObject, "Background"));
        SceneLoader.Set(scoreboard, "m_bestScoreContainer", SceneLoader.Child(scoreboard.gameObject, "Best"));
        Menu activationMenu = Menu(menus, "TokenActivationMenu");
        Menu tokenUnlockMenu = Menu(menus, "TokenUnlockMenu");
        Menu introMenu = Menu(menus, "IntroMenu");
        SceneLoader.Set(menuManager, "m_deckBuilderSelectModeMenu", Menu(menus, "DeckBuilderSelectModeMenu"));

        GameObject table = SceneLoader.Root("CardTable");
        DeckManager deckManager = SceneLoader.Add<DeckManager>(table);

        // Every deck and spread of the table.
        foreach (System.Reflection.FieldInfo field in typeof(DeckManager).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
        {
            if (field.FieldType == typeof(CardContainer))
            {
                SceneLoader.Set(deckManager, field.Name, Container(table, field.Name, layout));
            }
        }

        // The reward display, dealt into from the offscreen deck.
        CardSetModifierContainer rewards = SceneLoader.Add<CardSetModifierContainer>(table, "Rewards");
        SceneLoader.Add<UISelectableGroup>(rewards.gameObject);
        SceneLoader.Set(rewards, "m_layoutPrefab", layout);
        SceneLoader.Set(rewards, "m_layouts", new[] { layout });
        SceneLoader.Set(rewards, "m_dealingContainer", deckManager.OffscreenContainer);
        SceneLoader.Set(rewards, "m_titleText", Label(rewards.gameObject, "Title"));
        SceneLoader.Set(rewards, "m_titleTransition", SceneLoader.Add<Transition>(rewards.gameObject, "TitleTransition"));
        SceneLoader.Set(rewards, "m_addSelectable", SceneLoader.Add<UISelectable>(rewards.gameObject, "Add"));
        SceneLoader.Set(deckManager, "m_cardSetModifierContainer", rewards);

        StatHand statHand = SceneLoader.Add<StatHand>(table, "StatHand");
        CompanionHand companionHand = SceneLoader.Add<CompanionHand>(table, "CompanionHand");
        foreach (Component hand in new Component[] { statHand, companionHand })
        {
            SceneLoader.Set(hand, "m_container", Container(hand.gameObject, "Hand", layout));
            SceneLoader.Set(hand, "m_hiddenContainer", Container(hand.gameObject, "Hidden", layout));
        }
        SceneLoader.Set(deckManager, "m_statHand", statHand);
        SceneLoader.Set(statHand, "m_statCardPrefabs", new StatCard[] { s_healthCard });
        SceneLoader.Set(deckManager, "m_playerCompanionHand", companionHand);

        Map map = SceneLoader.Add<Map>(table, "Map");
        SceneLoader.Add<UISelectableGroup>(map.gameObject);
        SceneLoader.Set(map, "m_pathfinder", new SimplePathFinder());
        SceneLoader.Set(map, "m_layoutLocation", map.transform);
        SceneLoader.Set(map, "m_playerCounterStartPos", map.transform);
        SceneLoader.Set(map, "m_playerCounterPrefab", counterPrefab);
        SceneLoader.Set(map, "m_mapLayoutSlotPrefab", slotPrefab);
        SceneLoader.Set(map, "m_mapDiscard", SceneLoader.Add<MapDiscard>(map.gameObject, "MapDiscard"));
        CardTableManager tableManager = SceneLoader.Add<CardTableManager>(table);
        SceneLoader.Set(tableManager, "m_map", map);
        DeckTamperer tamperer = SceneLoader.Add<DeckTamperer>(table);
        SceneLoader.Set(tamperer, "m_deckChangesDeck", Container(table, "DeckChanges", layout));

        // The panel that shows encounters, with its two options, and the ring that cards are
        // dealt through.
        EncounterPanel panel = SceneLoader.Add<EncounterPanel>(table, "EncounterPanel");
        SceneLoader.Set(panel, "m_pageLabel", Label(panel.gameObject, "Page"));
        UISelectableGroup options = SceneLoader.Add<UISelectableGroup>(panel.gameObject, "Options");
        UISelectable[] optionButtons = { SceneLoader.Add<UISelectable>(options.gameObject, "Option0"), SceneLoader.Add<UISelectable>(options.gameObject, "Option1") };
        optionButtons[1].transform.localPosition = new Vector3(0f, -1f, 0f);
        SceneLoader.Set(panel, "m_optionGroup", options);
        SceneLoader.Set(panel, "m_options", optionButtons);
        SceneLoader.Set(tableManager, "m_encounterPanel", panel);
        Blank(panel, 1);
        DealSequenceCardContainerController ring = DealRing(table, "DealRing", layout);
        SceneLoader.Set(tableManager, "m_cardController", ring);
        CardTable cardTable = SceneLoader.Add<CardTable>(table, "Table");
        AnimatedProp tableProp = SceneLoader.Add<AnimatedProp>(cardTable.gameObject, "Prop");
        SceneLoader.Set(tableProp, "m_model", Model(tableProp.gameObject));
        SceneLoader.Set(cardTable, "m_prop", tableProp);
        Minigames(cardTable, deckManager);
        SceneLoader.Add<CardTableChallengeProps>(table, "ChallengeProps");

        ChallengeMapScreens(table, menus, layout, limitLayout);
        SceneLoader.Add<EquipmentStats>(table, "EquipmentStats");

        // The sweep of the table at the end of a run: the cards orbit, then fall to a point.
        CardTableDiscard discard = SceneLoader.Add<CardTableDiscard>(table, "CardTableDiscard");
        SceneLoader.Set(discard, "m_collider", discard.gameObject.AddComponent<BoxCollider>());
        foreach (string particles in new[] { "m_orbitController", "m_pointController" })
        {
            CardParticleContainerController controller = SceneLoader.Add<CardParticleContainerController>(discard.gameObject, particles);
            SceneLoader.Set(controller, "m_container", Container(controller.gameObject, "Cards", layout));
            SceneLoader.Set(controller, "m_cardParticleWorld", controller.gameObject.AddComponent<Fentera.Particles.CardParticleWorld>());
            SceneLoader.Set(discard, particles, controller);
        }
        SceneLoader.Set(discard, "m_orbitForce", SceneLoader.Add<Fentera.Particles.Forces.CardParticleOrbitForce>(discard.gameObject, "Orbit"));
        SceneLoader.Set(discard, "m_pointForce", SceneLoader.Add<Fentera.Particles.Forces.CardParticlePointForce>(discard.gameObject, "Point"));

        TokenManager tokenManager = SceneLoader.Add<TokenManager>(table);
        foreach (string container in new[] { "m_challengeCardContainer", "m_equipmentCardContainer", "m_encounterCardContainer" })
        {
            SceneLoader.Set(tokenManager, container, Container(table, container, layout));
        }
        foreach (string node in new[] { "m_challengeGoldNode", "m_challengeSilverNode" })
        {
            TokenNode challengeNode = SceneLoader.Add<TokenNode>(table, node);
            SceneLoader.Set(challengeNode, "m_model", Model(challengeNode.gameObject));
            SceneLoader.Set(challengeNode, "m_AnimationTransform", challengeNode.transform);
            SceneLoader.Set(tokenManager, node, challengeNode);
        }
        SceneLoader.Set(tokenManager, "m_nodePrefab", nodePrefab);
        SceneLoader.Set(tokenManager, "m_nodeContainer", SceneLoader.Child(table, "Bowl").transform);
        SceneLoader.Set(tokenManager, "m_numBowlPositions", 6);
        SceneLoader.Set(tokenManager, "m_activationMenu", activationMenu);
        TokenPositions positions = SceneLoader.Add<TokenPositions>(table, "TokenPositions");
        TokenFloater floater = SceneLoader.Add<TokenFloater>(positions.gameObject, "TokenFloater");
        SceneLoader.Set(floater, "m_selectable", SceneLoader.Add<UISelectable>(floater.gameObject, "Floater"));
        SceneLoader.Set(positions, "m_tokenFloater", floater);

        // The 3D interface's fades, card choice (the row of cards to choose from, paged by its
        // browser) and zoom (a card examined in it).
        UI3D ui = UI3D.Instance;
        GameObject ui3d = SceneLoader.Root("UI3DTable");
        foreach (string fade in new[] { "m_darken", "m_darkenStrip" })
        {
            TransitionCounter counter = SceneLoader.Add<TransitionCounter>(ui3d, fade);
            SceneLoader.Set(counter, "m_transition", counter.gameObject.AddComponent<Transition>());
            SceneLoader.Set(ui, fade, counter);
        }
        SceneLoader.Set(ui, "m_cameraFade", SceneLoader.Add<CameraFade>(ui3d, "CameraFade"));
        CardChoice choice = SceneLoader.Add<CardChoice>(ui3d, "CardChoice");
        SceneLoader.Add<UISelectableGroup>(choice.gameObject);
        AltCardBrowser browser = SceneLoader.Add<AltCardBrowser>(choice.gameObject, "Browser");
        CardContainer row = Container(browser.gameObject, "Row", browserLayout);
        SceneLoader.Add<UISelectableGroup>(row.gameObject);
        SceneLoader.Set(browser, "m_container", row);
        SceneLoader.Set(choice, "m_browser", browser);
        SceneLoader.Set(ui, "m_cardChoice", choice);
        CardZoom zoom = SceneLoader.Add<CardZoom>(ui3d, "CardZoom");
        CardContainer zoomed = Container(zoom.gameObject, "Zoomed", layout);
        SceneLoader.Add<UISelectableGroup>(zoomed.gameObject);
        SceneLoader.Set(zoom, "m_container", zoomed);
        foreach (string place in new[] { "m_centrePos", "m_leftPos", "m_rightPos", "m_wheelPos", "m_pendulumPos", "m_farLeftPos" })
        {
            SceneLoader.Set(zoom, place, SceneLoader.Child(zoom.gameObject, place).transform);
        }
        SceneLoader.Set(ui, "m_cardZoom", zoom);

        // The shop's interface: its menus, the price label over a card, its buy state.
        UIShop shop = SceneLoader.Add<UIShop>(SceneLoader.Root("UIShop"));
        SceneLoader.Set(shop, "m_menu", Menu(menus, "ShopMenu"));
        SceneLoader.Set(shop, "m_examineMenu", Menu(menus, "ShopExamineMenu"));
        SceneLoader.Set(shop, "m_valuePrefab", valuePrefab);
        SceneLoader.Add<ShopState>(shop.gameObject, "Buy");
        GameObject cameras = SceneLoader.Root("CardCamera");
        CardCamera cardCamera = SceneLoader.Add<CardCamera>(cameras);
        SceneLoader.Set(cardCamera, "m_startCamera", SceneLoader.Add<FixedCamera>(cameras, "StartCamera"));
        foreach (string view in new[] { "m_mapCamera", "m_diceCamera", "m_diceSelectCamera", "m_wheelCamera", "m_pendulumCamera", "m_challengeMapCamera", "m_deckBuilderCamera" })
        {
            SceneLoader.Set(cardCamera, view, SceneLoader.Add<FixedCamera>(cameras, view));
        }
        GenericAnimatedCamera introCamera = SceneLoader.Add<GenericAnimatedCamera>(cameras, "IntroCamera");
        SceneLoader.Set(introCamera, "m_camera", SceneLoader.Add<Camera>(introCamera.gameObject));
        SceneLoader.Add<Animation>(introCamera.gameObject).clip = new AnimationClip { name = "Intro", length = 1f };
        SceneLoader.Set(cardCamera, "m_introCamera", introCamera);
        AttractCamera attractCamera = SceneLoader.Add<AttractCamera>(cameras, "AttractCamera");
        SceneLoader.Set(attractCamera, "m_camera", SceneLoader.Add<Camera>(attractCamera.gameObject));
        SceneLoader.Set(cardCamera, "m_attractCamera", attractCamera);
        Blank(cardCamera, 2, "m_enterCombatCamera", "m_exitCombatCamera", "m_enterCustomisationMapCamera", "m_exitCustomisationMapCamera");

        // The dealer's animations that the game waits for: the end of the deal's tamper, and the
        // flick that spins the wheel (its event "wheel_spin").
        Dealer dealer = SceneLoader.Add<Dealer>(SceneLoader.Root("Dealer"));
        SceneLoader.Set(dealer, "m_twitchDiscoBallModelOff", SceneLoader.Child(dealer.gameObject, "DiscoBallOff").transform);
        Model dealerModel = Model(dealer.gameObject);
        AnimationClip flick = new AnimationClip { name = "WheelFlick", length = 0.5f };
        flick.AddEvent(new AnimationEvent { time = 0.25f, functionName = "AnimatorEvent", stringParameter = "wheel_spin" });
        dealerModel.GetComponent<Animator>().runtimeAnimatorController.animationClips = new[] { new AnimationClip { name = "DealTamperEnd", length = 0.5f }, flick };
        SceneLoader.Set(dealerModel, "m_animator", dealerModel.GetComponent<Animator>());
        SceneLoader.Set(dealer, "m_model", dealerModel);
        Blank(dealer, 1);
        SceneLoader.Add<AudioSource>(SceneLoader.Add<Voice>(SceneLoader.Root("Voice")).gameObject);

        // The introduction of a first run: the sunset's quad, and the cards it deals (none).
        Intro intro = SceneLoader.Add<Intro>(SceneLoader.Root("Intro"));
        Model sunset = SceneLoader.Add<Model>(SceneLoader.Prefab("SunsetQuad"));
        SceneLoader.Add<MeshRenderer>(sunset.gameObject);
        SceneLoader.Set(intro, "m_sunsetQuadPrefab", sunset);
        SceneLoader.Set(intro, "m_sunsetLerpTime", 1f);
        SceneLoader.Set(intro, "m_dofLerpTime", 1f);
        SceneLoader.Set(intro, "m_initialVoiceDelay", 0.5f);
        SceneLoader.Set(intro, "m_introductionCardStartContainer", Container(intro.gameObject, "StartCards", layout));
        SceneLoader.Set(intro, "m_cardController", DealRing(intro.gameObject, "Cards", limitLayout));

        // The 2D interface with its primary nav bar.
        GameObject ui2d = SceneLoader.Root("UI2D");
        SelectionNavBar navBar = SceneLoader.Add<SelectionNavBar>(ui2d, "PrimaryNavBar");
        SceneLoader.Set(navBar, "m_title", Label(navBar.gameObject, "Title"));
        SceneLoader.Set(navBar, "m_transition", SceneLoader.Add<Transition>(navBar.gameObject, "Fade"));
        foreach (string controlSet in new[] { "m_controllerControlSet", "m_kmControlSet" })
        {
            SelectionNavBar.ControlSet set = SceneLoader.Add<SelectionNavBar.ControlSet>(navBar.gameObject, controlSet);
            foreach (string button in new[] { "m_selectButton", "m_cancelButton", "m_f2Button", "m_f3Button" })
            {
                NavBarButton control = SceneLoader.Add<NavBarButton>(set.gameObject, button);
                SceneLoader.Add<UISelectable>(control.gameObject);
                SceneLoader.Set(set, button, control);
            }
            SceneLoader.Set(navBar, controlSet, set);
        }
        UI2D ui2D = SceneLoader.Add<UI2D>(ui2d);
        SceneLoader.Set(ui2D, "m_primaryNavBar", navBar);
        DiceRollStatus diceStatus = SceneLoader.Add<DiceRollStatus>(ui2d, "DiceRollStatus");
        foreach (string label in new[] { "m_targetLabel", "m_totalLabel", "m_rollsLabel" })
        {
            SceneLoader.Set(diceStatus, label, SceneLoader.Add<UILabel>(diceStatus.gameObject, label));
        }
        SceneLoader.Set(ui2D, "m_diceRollStatus", diceStatus);
        CardInfoPanel infoPanel = SceneLoader.Add<CardInfoPanel>(ui2d, "NewCardInfoPanel");
        SceneLoader.Set(infoPanel, "m_transition", SceneLoader.Add<Transition>(infoPanel.gameObject, "Fade"));
        SceneLoader.Set(ui2D, "m_newCardInfoPanel", infoPanel);
        Blank(ui2D, 2, "m_uiCamera", "m_combatHud");

        // The inventory screen, closed: its states and its slots, each a container of cards with
        // its browser and the tween that pushes it back.
        UIInventory inventory = SceneLoader.Add<UIInventory>(ui2d, "Inventory");
        UIInventoryStateMachine inventoryStates = SceneLoader.Add<UIInventoryStateMachine>(inventory.gameObject, "States");
        SceneLoader.Set(inventoryStates, "m_states", new UIInventoryState[] { SceneLoader.Add<UIInventoryState_Closed>(inventoryStates.gameObject, "Closed") });
        SceneLoader.Set(inventory, "m_stateMachine", inventoryStates);
        SceneLoader.Set(inventory, "m_slotSelectableGroup", SceneLoader.Add<UISelectableGroup>(inventory.gameObject, "Slots"));
        foreach (string slotField in new[] { "m_weaponSlot", "m_shieldSlot", "m_artifactSlot", "m_armourSlot", "m_helmSlot", "m_ringSlot", "m_modifierSlot" })
        {
            UIInventorySlot slot = SceneLoader.Add<UIInventorySlot>(inventory.gameObject, slotField);
            CardContainer cards = Container(slot.gameObject, "Cards", browserLayout);
            SceneLoader.Add<UISelectable>(cards.gameObject);
            SceneLoader.Add<UISelectableGroup>(cards.gameObject);
            AltCardBrowser slotBrowser = SceneLoader.Add<AltCardBrowser>(slot.gameObject, "Browser");
            SceneLoader.Set(slotBrowser, "m_container", cards);
            SceneLoader.Set(slot, "m_container", cards);
            SceneLoader.Set(slot, "m_browser", slotBrowser);
            TweenPosition tween = SceneLoader.Add<TweenPosition>(slot.gameObject);
            tween.enabled = false;
            SceneLoader.Set(slot, "m_positionTween", tween);
            SceneLoader.Set(inventory, slotField, slot);
        }
        SceneLoader.Add<UIModels>(SceneLoader.Root("UIModels"));
        Events();

        // The card manager's mark on the cards the dealer deals.
        SceneLoader.Set(CardManager.Instance, "m_dealerCardMark", s_dealerMark);

        Combat(menus);
        if (s_tableParts != null)
        {
            s_tableParts(table);
        }

        // The game states' menus and parts on the table.
        Game game = Game.Instance;
        SceneLoader.Set(game.GetGameState<GameState_TokenUnlock>(), "m_menu", tokenUnlockMenu);
        SceneLoader.Set(game.GetGameState<GameState_Intro>(), "m_introMenu", introMenu);
        GameState post = game.GetGameState<GameState_Post>();
        SceneLoader.Set(post, "m_defaultMenu", postMenu);
        SceneLoader.Set(post, "m_forfeitMenu", forfeit);
        SceneLoader.Set(post, "m_blackBackgroundTransition", SceneLoader.Add<Transition>(menus, "BlackBackground"));
        SceneLoader.Set(post, "m_bleedTransition", SceneLoader.Add<Transition>(menus, "Bleed"));
        SceneLoader.Set(post, "m_cardTableDiscard", discard);
        GameState mapState = game.GetGameState<GameState_Map>();
        SceneLoader.Set(mapState, "m_skipSelectable", SceneLoader.Add<UISelectable>(menus, "Skip"));
        SceneLoader.Set(mapState, "m_dealAnimationCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
    }

    /// <summary>
    /// What the way into and out of a fight reaches of the table: the level's states, their menus
    /// and the intro's camera shot; the blank art of the 3D interface (the wormhole that a fight
    /// is entered through), of the 2D interface (its camera and the combat's HUD), of the
    /// interface's effects, of the table's cameras and of the lighting; the floating texts; and the
    /// player's links to its controller (in the bundle "player", where a fight registers it) and
    /// its camera.
    /// </summary>
    private static void Combat(GameObject a_menus)
    {
        Game game = Game.Instance;
        GameObject combat = SceneLoader.Root("Combat");
        GameState levelIn = game.GetGameState<GameState_Level_In>();
        Blank(levelIn, 2);
        Menu playMenu = Menu(a_menus, "PlayMenu");
        SceneLoader.Set(levelIn, "m_levelInMenu", Menu(a_menus, "LevelInMenu"));
        SceneLoader.Set(levelIn, "m_playMenu", playMenu);
        SceneLoader.Set(levelIn, "m_introCameras", new GameState_Level_In.IntroCamData { wormholeNormal = AnimatedCameraPrefab("WormholeIntro", 1.0f) });
        // The intro's skip, a selectable of the state's group.
        SceneLoader.Add<UISelectableGroup>(levelIn.gameObject);
        SceneLoader.Add<UISelectable>(levelIn.GetComponentsInChildren<Transform>(true).First(t => t.name == "m_skipObject").gameObject);
        SceneLoader.Set(game.GetGameState<GameState_Level_Play>(), "m_playMenu", playMenu);
        GameState levelOut = game.GetGameState<GameState_Level_Out>();
        SceneLoader.Set(levelOut, "m_defaultMenu", Menu(a_menus, "LevelOutMenu"));
        Menu deathMenu = Menu(a_menus, "DeathWoundsMenu");
        EndRunMenu deathWounds = SceneLoader.Add<EndRunMenu>(deathMenu.gameObject);
        SceneLoader.Set(deathWounds, "m_titleLabel", Label(deathMenu.gameObject, "m_titleLabel"));
        SceneLoader.Set(deathWounds, "m_subtitleLabel", Label(deathMenu.gameObject, "m_subtitleLabel"));
        SceneLoader.Set(levelOut, "m_deathWoundsMenu", deathWounds);
        SceneLoader.Set(game.GetGameState<GameState_Level_Pause>(), "m_pauseMenu", Menu(a_menus, "PausedMenu"));
        Blank(game.GetGameState<GameState_Map>(), 1);

        UI3D ui3D = UI3D.Instance;
        Blank(ui3D, combat, 3, new string[0]);
        MeshWormhole wormhole = combat.transform.GetComponentInChildren<MeshWormhole>(true);
        GameObject cameraAttach = wormhole.GetComponentsInChildren<Transform>(true).First(t => t.name == "m_cameraAttach").gameObject;
        SceneLoader.Add<UVScroller>(cameraAttach, "Scroller").gameObject.AddComponent<MeshRenderer>();
        SceneLoader.Set(wormhole, "m_defaultColours", new MeshWormhole.WormholeColours
        {
            AttachmentRampUpValues = new Gradient(),
            AttachmentRampDownCombatValues = new Gradient(),
            AttachmentRampDownTableValues = new Gradient(),
            SoundOverrides = new MeshWormhole.WormholeSoundOverride[0],
        });
        Blank(UIManager.Instance, combat, 1, new string[0]);
        SceneLoader.Add<FloatingTextManager>(combat, "FloatingText");
        Blank(SceneLoader.Add<LightingManager>(combat, "LightingManager"), 1);

        Player player = Player.Instance;
        SceneLoader.Set(player, "m_playerControllerPrefab", "player:PlayerController");
        GameObject playerCamera = SceneLoader.Prefab("PlayerCamera");
        SceneLoader.Add<Camera>(playerCamera);
        SceneLoader.Add<CameraFade>(playerCamera);
        SceneLoader.Add<Fentera.PostProcess.WorldDarken>(playerCamera);
        SceneLoader.Add<AudioListener>(playerCamera, "Listener");
        SceneLoader.Set(player, "m_playerCameraPrefab", SceneLoader.Add<Fentera.Cameras.PlayerCamera>(playerCamera));
    }

    /// <summary>
    /// The screens between runs: the attract screen (its menu, its start button and the ring of
    /// challenge cards it shows), the challenge map (its cards, places and unlock sequence) with
    /// its menu (its one section, the game's, and the row of challenge tabs), the deck builder
    /// (its mode selection and start, and its one mode, the companion's), the splash screen of a
    /// challenge's introduction, and the game states that show them.
    /// </summary>
    private static void ChallengeMapScreens(GameObject a_table, GameObject a_menus, CardContainerLayout a_layout, CardContainerLayout a_limitLayout)
    {
        Game game = Game.Instance;
        Menu attractMenu = Menu(a_menus, "AttractMenu");
        AttractScreen attract = SceneLoader.Add<AttractScreen>(attractMenu.gameObject, "AttractScreen");
        UISelectable attractStart = SceneLoader.Add<UISelectable>(attract.gameObject, "Start");
        SceneLoader.Set(SceneLoader.Add<UISelectableGroup>(attract.gameObject), "m_defaultSelectable", attractStart);
        SceneLoader.Set(attract, "m_selectable", attractStart);
        foreach (string transition in new[] { "m_topPanelTransition", "m_bottomPanelTransition", "m_buttonTransition" })
        {
            SceneLoader.Set(attract, transition, SceneLoader.Add<Transition>(attract.gameObject, transition));
        }
        AttractCardContainerController attractCards = SceneLoader.Add<AttractCardContainerController>(a_table, "AttractCards");
        SceneLoader.Set(attractCards, "m_container", Container(attractCards.gameObject, "Cards", a_limitLayout));
        SceneLoader.Set(attractCards, "m_cardParticleWorld", SceneLoader.Add<Fentera.Particles.CardParticleWorld>(attractCards.gameObject, "World"));
        SceneLoader.Set(attractCards, "m_orbitForce", SceneLoader.Add<Fentera.Particles.Forces.CardParticleOrbitForce>(attractCards.gameObject, "Orbit"));
        SceneLoader.Set(attract, "m_cardController", attractCards);
        SoundSet attractMusic = SceneLoader.Add<SoundSet>(attract.gameObject, "Music");
        attractMusic.Clips = new[] { new AudioClip { name = "AttractMusic" } };
        GameState attractState = game.GetGameState<GameState_Attract>();
        SceneLoader.Set(attractState, "m_attractMenu", attractMenu);
        SceneLoader.Set(attractState, "m_attractScreen", attract);
        SceneLoader.Set(attractState, "m_music", attractMusic);
        SceneLoader.Set(attractState, "m_cardController", attractCards);

        ChallengeMap map = SceneLoader.Add<ChallengeMap>(a_table, "ChallengeMap");
        SceneLoader.Add<UISelectableGroup>(map.gameObject);
        SceneLoader.Set(map, "m_challengeCardContainer", Container(map.gameObject, "ChallengeCards", a_layout));
        ChallengeMapLocations locations = SceneLoader.Add<ChallengeMapLocations>(map.gameObject, "Locations");
        SceneLoader.Set(map, "m_locations", locations);
        ChallengeMapUnlockSequence unlockSequence = SceneLoader.Add<ChallengeMapUnlockSequence>(map.gameObject, "UnlockSequence");
        SceneLoader.Set(unlockSequence, "m_challengeMap", map);
        SceneLoader.Set(unlockSequence, "m_locations", locations);
        SceneLoader.Set(map, "m_unlockSequence", unlockSequence);

        // The map's menu: its section buttons and the row of challenge tabs.
        Menu unlockMenu = Menu(a_menus, "UnlockMenu");
        Menu challengeMapMenu = Menu(a_menus, "ChallengeMapMenu");
        GameObject navObject = SceneLoader.Root("ChallengeNav");
        UIChallengeNav nav = SceneLoader.Add<UIChallengeNav>(navObject);
        SceneLoader.Set(nav, "m_selectableGroup", SceneLoader.Add<UISelectableGroup>(navObject));
        SceneLoader.Set(nav, "m_grid", SceneLoader.Add<UIGrid>(navObject, "Grid"));
        SceneLoader.Set(nav, "m_defaultDisplay", Labelled(SceneLoader.Add<UIChallengeNavDisplay>(navObject, "Display")));
        UIChallengeNavTab tab = SceneLoader.Add<UIChallengeNavTab>(SceneLoader.Prefab("ChallengeTab"));
        SceneLoader.Set(tab, "m_selectable", SceneLoader.Add<UISelectable>(tab.gameObject));
        SceneLoader.Set(tab, "m_titleLabel", Label(tab.gameObject, "Title"));
        SceneLoader.Set(nav, "m_tabPrefab", tab);

        GameObject menuObject = SceneLoader.Child(a_table, "ChallengeMapMenuUI");
        UIChallengeMapMenu menuUI = SceneLoader.Add<UIChallengeMapMenu>(menuObject);
        SceneLoader.Set(menuUI, "m_challengeMapMenu", challengeMapMenu);
        SceneLoader.Set(menuUI, "m_unlockMenu", unlockMenu);
        SceneLoader.Set(menuUI, "m_challengeNav", nav);
        SceneLoader.Set(menuUI, "m_selectableGroup", SceneLoader.Add<UISelectableGroup>(menuObject));
        UISelectableGroup buttonGroup = SceneLoader.Add<UISelectableGroup>(menuObject, "Buttons");
        SceneLoader.Set(menuUI, "m_gridSelectableGroup", buttonGroup);
        SceneLoader.Set(menuUI, "m_buttonGrid", SceneLoader.Add<UIGrid>(buttonGroup.gameObject));
        GameObject sections = SceneLoader.Child(menuObject, "SectionData");
        SceneLoader.Set(menuUI, "m_sectionLocation", sections.transform);
        SceneLoader.Add<UIChallengeMapSection>(sections, "Game");
        UIChallengeMapMenuButton button = SceneLoader.Add<UIChallengeMapMenuButton>(SceneLoader.Prefab("SectionButton"));
        SceneLoader.Add<UISelectable>(button.gameObject);
        SceneLoader.Add<Transition>(button.gameObject);
        foreach (string label in new[] { "m_titleLabel", "m_subheadingLabel" })
        {
            SceneLoader.Set(button, label, Label(button.gameObject, label));
        }
        SceneLoader.Set(button, "m_sprite", SceneLoader.Add<UISprite>(button.gameObject, "Sprite"));
        SceneLoader.Set(menuUI, "m_sectionButtonPrefab", button);
        GameState mapState = game.GetGameState<GameState_ChallengeMap>();
        SceneLoader.Set(mapState, "m_challengeMapMenu", challengeMapMenu);
        SceneLoader.Set(mapState, "m_unlockMenu", unlockMenu);
        SceneLoader.Set(mapState, "m_challengeMapMenuUI", menuUI);
        SceneLoader.Set(mapState, "m_challengeNav", nav);

        // The deck builder: its select-mode and start states, and its one mode, the companion's.
        DeckBuilder deckBuilder = SceneLoader.Add<DeckBuilder>(a_table, "DeckBuilder");
        DeckBuilderStateMachine stateMachine = SceneLoader.Add<DeckBuilderStateMachine>(deckBuilder.gameObject, "States");
        DeckBuilderState_SelectMode selectMode = SceneLoader.Add<DeckBuilderState_SelectMode>(stateMachine.gameObject, "SelectMode");
        DeckBuilderState_StartGame startGame = SceneLoader.Add<DeckBuilderState_StartGame>(stateMachine.gameObject, "StartGame");
        Transition description = SceneLoader.Add<Transition>(deckBuilder.gameObject, "ChallengeDescription");
        SceneLoader.Set(selectMode, "m_challengeDescriptionTransition", description);
        SceneLoader.Set(startGame, "m_challengeDescriptionTransition", description);
        SceneLoader.Set(stateMachine, "m_states", new DeckBuilderState[] { selectMode, startGame });
        SceneLoader.Set(deckBuilder, "m_stateMachine", stateMachine);
        UISelectableGroup modeGroup = SceneLoader.Add<UISelectableGroup>(deckBuilder.gameObject, "Modes");
        SceneLoader.Set(modeGroup, "m_cancelContextText", new StringLink());
        SceneLoader.Set(deckBuilder, "m_modeSelectableGroup", modeGroup);
        CompanionDeckBuilderMode companionMode = SceneLoader.Add<CompanionDeckBuilderMode>(modeGroup.gameObject, "Companion");
        companionMode.gameObject.SetActive(false);
        DeckBuilderDeck companionDeck = SceneLoader.Add<DeckBuilderDeck>(companionMode.gameObject, "Deck");
        SceneLoader.Set(companionDeck, "m_container", Container(companionDeck.gameObject, "Cards", a_layout));
        SceneLoader.Set(companionMode, "m_deck", companionDeck);
        SceneLoader.Set(deckBuilder, "m_modes", new DeckBuilderMode[] { companionMode });

        // The splash screen that a challenge's introduction shows, its picture from its bundle.
        GameObject splashObject = SceneLoader.Root("SplashScreen");
        SplashScreenUI splash = SceneLoader.Add<SplashScreenUI>(splashObject);
        SceneLoader.Set(SceneLoader.Add<Menu>(splashObject), "m_deactivateOnHide", false);
        SceneLoader.Set(SceneLoader.Add<Transition>(splashObject, "Fade"), "m_deactivateOnHide", false);
        SceneLoader.Set(splash, "m_texture", SceneLoader.Add<UITexture>(splashObject, "Picture"));
        SceneLoader.Set(splash, "m_label", Label(splashObject, "Title"));
    }

    /// <summary>
    /// A ring of cards that a deal goes through: its container, its particle world and the force
    /// that keeps the cards in orbit.
    /// </summary>
    private static DealSequenceCardContainerController DealRing(GameObject a_parent, string a_name, CardContainerLayout a_layout)
    {
        DealSequenceCardContainerController ring = SceneLoader.Add<DealSequenceCardContainerController>(a_parent, a_name);
        SceneLoader.Set(ring, "m_container", Container(ring.gameObject, "Cards", a_layout));
        SceneLoader.Set(ring, "m_cardParticleWorld", SceneLoader.Add<Fentera.Particles.CardParticleWorld>(ring.gameObject, "World"));
        SceneLoader.Set(ring, "m_orbitForce", SceneLoader.Add<Fentera.Particles.Forces.CardParticleOrbitForce>(ring.gameObject, "Orbit"));
        return ring;
    }

    /// <summary>
    /// The table's minigames: the dice game (its roller with a die prefab), the wheel on the deck
    /// manager's wheel spin container (of at least four segments, with its stop input), and the
    /// pendulum, whose arm and beam swing on the pivot, whose zone groups are made under the
    /// zone holder from 5-zone arcs of radius 1 below the pivot, and whose beam's rays start on
    /// the arm at that radius. Every difficulty of the pendulum is the one of the bundle
    /// (PendulumDifficulty).
    /// </summary>
    private static void Minigames(CardTable a_table, DeckManager a_decks)
    {
        GameObject diceObject = SceneLoader.Child(a_table.gameObject, "DiceGame");
        DiceGame diceGame = SceneLoader.Add<DiceGame>(diceObject);
        Die diePrefab = SceneLoader.Add<Die>(SceneLoader.Prefab("Die"));
        SceneLoader.Add<UISelectable>(diePrefab.gameObject);
        GameObject rollerObject = SceneLoader.Child(diceObject, "Roller");
        SceneLoader.Add<UISelectableGroup>(rollerObject);
        DiceRoller roller = SceneLoader.Add<DiceRoller>(rollerObject);
        SceneLoader.Set(roller, "m_diePrefab", diePrefab);
        SceneLoader.Set(roller, "m_gatherPoint", SceneLoader.Child(rollerObject, "Gather").transform);
        SceneLoader.Set(roller, "m_rollArea", SceneLoader.Child(rollerObject, "RollArea").transform);
        SceneLoader.Set(roller, "m_alignPoint", SceneLoader.Child(rollerObject, "Align").transform);
        SceneLoader.Set(diceGame, "m_diceRoller", roller);
        SceneLoader.Set(a_table, "m_diceGame", diceGame);

        GameObject wheelObject = SceneLoader.Child(a_table.gameObject, "WheelSpin");
        UISelectableGroup wheelInput = SceneLoader.Add<UISelectableGroup>(wheelObject);
        SceneLoader.Set(wheelInput, "m_defaultSelectable", SceneLoader.Add<UISelectable>(wheelObject, "Stop"));
        CardContainer wheelContainer = SceneLoader.Add<CardContainer>(wheelObject);
        SceneLoader.Set(wheelContainer, "m_layoutPrefab", SceneLoader.Add<WheelSpinLayout>(SceneLoader.Prefab("WheelSpinLayout")));
        WheelOfFortune wheel = SceneLoader.Add<WheelOfFortune>(wheelObject);
        SceneLoader.Set(wheel, "m_config", new WheelOfFortuneConfig { MinSegments = 4 });
        SceneLoader.Set(a_decks, "m_wheelSpinContainer", wheelContainer);

        PendulumArc arcPrefab = SceneLoader.Add<PendulumArc>(SceneLoader.Prefab("Arc5"));
        BoxCollider box = SceneLoader.Add<BoxCollider>(arcPrefab.gameObject);
        box.center = new Vector3(0f, -1f, 0f);
        box.size = new Vector3(0.24f, 0.3f, 0.1f);
        SceneLoader.Set(arcPrefab, "m_highlight", SceneLoader.Child(arcPrefab.gameObject, "Highlight"));
        GameObject pendulumObject = SceneLoader.Child(a_table.gameObject, "Pendulum");
        SceneLoader.Add<Model>(pendulumObject, "Model");
        Pendulum pendulum = SceneLoader.Add<Pendulum>(pendulumObject);
        UISelectableGroup pendulumInput = SceneLoader.Add<UISelectableGroup>(pendulumObject, "Input");
        SceneLoader.Set(pendulumInput, "m_defaultSelectable", SceneLoader.Add<UISelectable>(pendulumInput.gameObject, "Stop"));
        SceneLoader.Set(pendulum, "m_selectableGroup", pendulumInput);
        GameObject pivot = SceneLoader.Child(pendulumObject, "Pivot");
        SceneLoader.Set(pendulum, "m_effectSet", SceneLoader.Add<EffectSet>(pendulumObject, "EffectSet"));
        SceneLoader.Set(pendulum, "m_pivot", pivot.transform);
        SceneLoader.Set(pendulum, "m_rayPivot", SceneLoader.Child(pivot, "RayPivot").transform);
        SceneLoader.Set(pendulum, "m_rayOriginOffset", new Vector3(0f, -1f, 1f));
        SceneLoader.Set(pendulum, "m_raycastSpacing", 0.1f);
        SceneLoader.Set(pendulum, "m_zoneHolder", SceneLoader.Child(pendulumObject, "Zones").transform);
        SceneLoader.Set(pendulum, "m_zoneGroupPrefab", SceneLoader.Add<PendulumZoneGroup>(SceneLoader.Prefab("ZoneGroup")));
        SceneLoader.Set(pendulum, "m_pieces", new[] { new Pendulum.PendulumPieces { m_arc5 = arcPrefab } });
        SceneLoader.Set(pendulum, "m_results", new Pendulum.PendulumResults
        {
            m_failure = SceneLoader.Child(pendulumObject, "Failure"),
            m_hugeFailure = SceneLoader.Child(pendulumObject, "HugeFailure"),
            m_success = SceneLoader.Child(pendulumObject, "Success"),
            m_hugeSuccess = SceneLoader.Child(pendulumObject, "HugeSuccess"),
        });
        MeshRenderer arm = SceneLoader.Add<MeshRenderer>(pivot, "Arm");
        arm.sharedMaterial = new Material((Shader)null);
        SceneLoader.Set(pendulum, "m_pendulumArm", new Pendulum.PendulumArm
        {
            Mesh = arm,
            SpotLight = SceneLoader.Add<Light>(pivot, "SpotLight"),
            PointLight = SceneLoader.Add<Light>(pivot, "PointLight"),
            BeamTransform = SceneLoader.Child(pivot, "Beam").transform,
            BeamScales = new[] { 1f },
            BeamScale = 1f,
            WideBeamScale = 1f,
        });
        foreach (string field in new[] { "m_veryEasyDifficultyLink", "m_easyDifficultyLink", "m_mediumDifficultyLink", "m_hardDifficultyLink", "m_veryHardDifficultyLink", "m_superHardDifficultyLink" })
        {
            SceneLoader.Set(pendulum, field, new PendulumSwingDifficultyLink { m_id = PendulumDifficulty, m_assetGuid = PendulumDifficulty + "-guid" });
        }
        SceneLoader.Set(a_table, "m_pendulum", pendulum);
    }

    /// <summary>
    /// Blank placeholders for the art and presentation a scene object links to: each of its
    /// serialized fields of a component type (a concrete one), GameObject or Transform that is
    /// still unset gets a child object of its own holding a bare one, and so on a_depth levels
    /// down.
    /// </summary>
    internal static T Blank<T>(T a_component, int a_depth = 2, params string[] a_fields) where T : Component
    {
        Blank(a_component, a_component.gameObject, a_depth, a_fields);
        return a_component;
    }

    /// <summary>
    /// As above for an object of the scene object a_owner: a component, or a serializable class it
    /// holds (whose own fields are blanked too, as part of it).
    /// </summary>
    internal static void Blank(object a_target, GameObject a_owner, int a_depth, string[] a_fields)
    {
        for (Type type = a_target.GetType(); type != null && type.Assembly != typeof(GameObject).Assembly && type != typeof(object); type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                object value = field.GetValue(a_target);
                if (!(field.IsPublic || field.IsDefined(typeof(SerializeField), true)) || value as UnityEngine.Object != null || (a_fields.Length > 0 && Array.IndexOf(a_fields, field.Name) < 0))
                {
                    continue;
                }

                Type fieldType = field.FieldType;
                GameObject child = null;
                if (fieldType == typeof(GameObject) || fieldType == typeof(Transform))
                {
                    child = SceneLoader.Child(a_owner, field.Name);
                    field.SetValue(a_target, fieldType == typeof(GameObject) ? (object)child : child.transform);
                }
                else if (typeof(Component).IsAssignableFrom(fieldType) && !fieldType.IsAbstract)
                {
                    child = SceneLoader.Child(a_owner, field.Name);
                    Component added = SceneLoader.Add(child, fieldType);
                    field.SetValue(a_target, added);
                    if (added is AnimatedProp)
                    {
                        SceneLoader.Set(added, "m_model", BareModel(child, null));
                    }
                    if (added is AnimatedCamera)
                    {
                        child.AddComponent<Animation>().clip = new AnimationClip { name = field.Name, length = 1.0f };
                    }
                    // Renderers (those the component requires too) draw a blank material.
                    foreach (Renderer renderer in child.GetComponentsInChildren<Renderer>(true))
                    {
                        renderer.sharedMaterial = new Material((Shader)null);
                        child.AddComponent<MaterialInstanceRef>();
                    }
                    if (a_depth > 1)
                    {
                        Blank(added, child, a_depth - 1, new string[0]);
                    }
                }
                else if (fieldType.IsClass && fieldType.IsDefined(typeof(SerializableAttribute), false) && fieldType.Assembly != typeof(GameObject).Assembly && !fieldType.IsArray && !fieldType.IsGenericType && fieldType.GetConstructor(Type.EmptyTypes) != null)
                {
                    if (value == null)
                    {
                        value = Activator.CreateInstance(fieldType);
                        field.SetValue(a_target, value);
                    }
                    Blank(value, a_owner, a_depth, new string[0]);
                }
            }
        }
    }

    /// <summary>A model with no art: its animator (playing a_controller's clips) and its proxy.</summary>
    internal static Model BareModel(GameObject a_parent, RuntimeAnimatorController a_controller)
    {
        GameObject modelObject = SceneLoader.Child(a_parent, "Model");
        Animator animator = modelObject.AddComponent<Animator>();
        animator.runtimeAnimatorController = a_controller;
        AnimatorProxy proxy = modelObject.AddComponent<AnimatorProxy>();
        SceneLoader.Set(proxy, "m_animator", animator);
        Model model = modelObject.AddComponent<Model>();
        SceneLoader.Set(model, "m_animator", animator);
        SceneLoader.Set(model, "m_animatorProxy", proxy);
        return model;
    }

    /// <summary>A camera shot: its camera and the clip of a_length seconds that moves it.</summary>
    internal static AnimatedCamera AnimatedCameraPrefab(string a_name, float a_length)
    {
        GameObject prefab = SceneLoader.Prefab(a_name);
        prefab.AddComponent<Animation>().clip = new AnimationClip { name = a_name, length = a_length };
        AnimatedCamera camera = prefab.AddComponent<AnimatedCamera>();
        SceneLoader.Set(camera, "m_camera", SceneLoader.Add<Camera>(prefab, "Camera"));
        return camera;
    }

    /// <summary>An interface element whose labels localise their texts, the rest blank.</summary>
    internal static T Labelled<T>(T a_component) where T : Component
    {
        CardTableScene.Blank(a_component, 1);
        foreach (UILabel label in a_component.GetComponentsInChildren<UILabel>(true))
        {
            label.gameObject.AddComponent<UILocalize>();
        }
        return a_component;
    }

    /// <summary>
    /// The event manager with a child for each kind of event the game raises and the agents it
    /// hands out, one of each kind.
    /// </summary>
    private static Fentera.EventManager Events()
    {
        GameObject root = SceneLoader.Root("EventManager");
        foreach (Type type in typeof(Fentera.Event).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Fentera.Event)) && !t.IsAbstract && !t.IsGenericTypeDefinition))
        {
            SceneLoader.Add(SceneLoader.Child(root, type.Name), type);
        }
        foreach (Type type in typeof(ValueTypeAgent).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(ValueTypeAgent)) && !t.IsAbstract && !t.IsGenericTypeDefinition))
        {
            SceneLoader.Add(root, type);
        }
        return SceneLoader.Add<Fentera.EventManager>(root);
    }

    private static CardContainer Container(GameObject a_parent, string a_name, CardContainerLayout a_layout)
    {
        CardContainer container = SceneLoader.Add<CardContainer>(a_parent, a_name);
        SceneLoader.Set(container, "m_layoutPrefab", a_layout);
        return container;
    }

    private static UILabel Label(GameObject a_parent, string a_name)
    {
        UILabel label = SceneLoader.Add<UILabel>(a_parent, a_name);
        SceneLoader.Add<UILocalize>(label.gameObject);
        return label;
    }

    private static Menu Menu(GameObject a_menuManager, string a_name)
    {
        Menu menu = SceneLoader.Add<Menu>(a_menuManager, a_name);
        SceneLoader.Add<UIPanel>(SceneLoader.Add<Transition>(menu.gameObject, "Fade").gameObject);
        return menu;
    }

    /// <summary>
    /// The map has the player's selection: the run goes on from it.
    /// </summary>
    internal static bool OnTheMap()
    {
        return Map.Instance != null && UISelectionManager.GetSelection(SelectionCategory.Main).SelectedGroup == Map.Instance.SelectableGroup;
    }

    internal static void AssertNoErrors()
    {
        Assert.True(s_errors.Count == 0, string.Join("\n", s_errors));
    }
}
