using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Fentera.Data;
using Fentera.Platform;
using UnityEngine;
using Xunit;

/// <summary>
/// The game past its start screen as the card table scene, the asset bundles and the profile file
/// hold it, built in code for the runs of the game states: the Game object with the states a test
/// goes through, the global singletons, the table's managers, decks and menus. Art is missing: a
/// model is a bare object with a renderer and a collider. What the game logs as an error or an
/// exception fails the test.
/// </summary>
internal static class CardTableScene
{
    private static readonly List<string> s_errors = new List<string>();

    static CardTableScene()
    {
        Application.logMessageReceived += (a_condition, a_stackTrace, a_type) =>
        {
            if (a_type == LogType.Exception || a_type == LogType.Error)
            {
                s_errors.Add(a_condition + "\n" + a_stackTrace);
            }
        };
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
            IPlatform platform = PlatformLocator.GetCurrentPlatform();
            platform.SaveProfileAsync(a_collection);
            RunUntil(() => !platform.PerformingAsyncIO);
            NextSession();
        }
    }

    /// <summary>
    /// The game started again on the same machine: a fresh engine (and the game's statics as a new
    /// process has them), the files kept.
    /// </summary>
    internal static void NextSession()
    {
        TestEngine.Fresh();
        UISelection.StaticReset();
        Card.StaticReset();
        CardContainer.StaticReset();
        Encounter.EncounterStack.Clear();
        s_errors.Clear();
    }

    /// <summary>
    /// A profile collection whose first slot holds a_profile.
    /// </summary>
    internal static ProfileCollectionData Collection(ProfileData a_profile)
    {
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
    /// The global singletons: the profile manager with the profile file read and its most recent
    /// slot chosen (as GameState_Init and GameState_Profile do), the asset and card managers, the
    /// add-on, shard and challenge managers, the equipment stats, the sound manager (the start's
    /// prefab) and the input manager (with the interface's input poller, UIInputManager, as the
    /// start's prefab has it) over the interface scene's GlobalStrings, which names its actions.
    /// </summary>
    internal static ProfileManager Globals()
    {
        ProfileManager profileManager = AdventureScene.Create<ProfileManager>("ProfileManager");
        profileManager.LoadAsync();
        RunUntil(() => profileManager.IsProfileLoaded);
        profileManager.LoadMostRecentSave();
        AdventureScene.CardManagers();
        // The card manager's high score traits: a blank trait of the asset library.
        Trait trait = AdventureScene.Prefab<Trait>("HighScoreTrait", t => TestEngine.Set(t, "m_assetGuid", "guid-HighScoreTrait"));
        AssetManager.Instance.Traits.Add(trait);
        TraitLink traitLink = new TraitLink();
        traitLink.Set(trait);
        TestEngine.Set(CardManager.Instance, "m_highScoreCardTrait", new Card.CardTrait { TraitLink = traitLink });
        TestEngine.Set(CardManager.Instance, "m_highScoreShortCardTrait", new Card.CardTrait { TraitLink = traitLink });
        AdventureScene.Create<ModManager>("ModManager");
        AdventureScene.Create<AddonManager>("AddonManager");
        AdventureScene.Create<ShardManager>("ShardManager");
        AdventureScene.Create<EquipmentStats>("EquipmentStats");
        AdventureScene.Create<ChallengeManager>("ChallengeManager");
        GameObject sound = Prefabs.SoundManager();
        SceneLoader.Load();
        UnityEngine.Object.Instantiate(sound);
        AdventureScene.Create<GlobalStrings>("GlobalStrings");
        AdventureScene.Create<Fentera.InputManager>("InputManager", m => m.gameObject.AddComponent<UIInputManager>());
        return profileManager;
    }

    /// <summary>
    /// An encounter card prefab in the asset manager's card library.
    /// </summary>
    internal static EncounterCard EncounterCardPrefab(string a_id, Action<EncounterCard> a_setFields = null)
    {
        EncounterCard prefab = AdventureScene.Prefab<EncounterCard>(a_id, card =>
        {
            card.gameObject.AddComponent<MotionController>();
            card.gameObject.AddComponent<LocalStringLibrary>();
            TestEngine.Set(card, "m_cardData", new EncounterCardData { Id = a_id });
            TestEngine.Set(card, "m_assetGuid", "guid-" + a_id);
            if (a_setFields != null)
            {
                a_setFields(card);
            }
        });
        AssetManager.Instance.Cards.Add(prefab);
        return prefab;
    }

    /// <summary>
    /// A companion card prefab whose spawner brings a companion of a_type, in the asset
    /// manager's card library.
    /// </summary>
    internal static CompanionCard CompanionCardPrefab(string a_id, CompanionType a_type)
    {
        AIRef companionRef = AdventureScene.Prefab<AIRef>(a_id + " ref", r =>
        {
            TestEngine.Set(r, "m_assetId", a_id + "_ref");
            TestEngine.Set(r, "m_assetGuid", "guid-" + a_id + "_ref");
            TestEngine.Set(r.gameObject.AddComponent<CompanionRef>(), "m_companionType", a_type);
        });
        AssetManager.Instance.AIRefs.Add(companionRef);
        AISpawner.Template template = new AISpawner.Template();
        AIRefLink link = new AIRefLink();
        link.Set(companionRef);
        TestEngine.Set(template, "m_refLink", link);
        AISpawner spawner = AdventureScene.Prefab<AISpawnerSimple>(a_id + " spawner", sp => TestEngine.Set(sp, "m_templates", new[] { template }));
        CompanionCard card = AdventureScene.Prefab<CompanionCard>(a_id, c =>
        {
            c.gameObject.AddComponent<MotionController>();
            c.gameObject.AddComponent<LocalStringLibrary>();
            TestEngine.Set(c, "m_cardData", new CompanionCardData { Id = a_id });
            TestEngine.Set(c, "m_assetGuid", "guid-" + a_id);
            TestEngine.Set(c, "m_aiSpawner", spawner);
        });
        AssetManager.Instance.Cards.Add(card);
        return card;
    }

    /// <summary>
    /// A challenge card prefab, in the asset manager's card library, whose challenge has a dungeon.
    /// </summary>
    internal static ChallengeCard ChallengeCardPrefab(string a_id, bool a_scored = false)
    {
        Dungeon dungeon = AdventureScene.Prefab<Dungeon>("Dungeon " + a_id);
        Challenge challenge = AdventureScene.Prefab<Challenge>("Challenge " + a_id, c =>
        {
            TestEngine.Set(c, "m_data", new ChallengeData { Id = a_id });
            TestEngine.Set(c, "m_dungeonPrefab", dungeon);
        });
        return AdventureScene.CardPrefab<ChallengeCard>(a_id, c =>
        {
            TestEngine.Set(c, "m_challengePrefab", challenge);
            TestEngine.Set(c, "m_isScored", a_scored);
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
    /// The game's challenge set, in the asset manager's library: one tier of a_challenges.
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
        AssetManager.Instance.ChallengeSets.Add(set);
        return set;
    }

    /// <summary>
    /// A bare model: a renderer, a collider and an animator with no clips.
    /// </summary>
    internal static Model ModelPrefab(string a_name)
    {
        return AdventureScene.Prefab<Model>(a_name, AddModelParts);
    }

    /// <summary>
    /// A bare model of the scene's, on a child of a_prop.
    /// </summary>
    internal static Model Model(GameObject a_prop)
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
    /// A token appearance asset in the asset manager's library.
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
        AssetManager.Instance.TokenAppearances.Add(appearance);
        return appearance;
    }

    /// <summary>
    /// A token add-on of an add-on set's bundle, in the asset manager's library: its token rewards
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
        AssetManager.Instance.Addons.Add(addon);
        return addon;
    }

    /// <summary>
    /// A free add-on set of a_addons, in the asset manager's library.
    /// </summary>
    internal static AddonSet FreeAddonSet(params Addon[] a_addons)
    {
        AddonSet addonSet = AdventureScene.Prefab<AddonSet>("free_addons", s =>
        {
            TestEngine.Set(s, "m_assetGuid", "guid-free_addons");
            TestEngine.Set(s, "m_addonSetType", global::AddonSet.AddonType.Free);
            TestEngine.Set(s, "m_addons", new List<Addon>(a_addons));
        });
        AssetManager.Instance.AddonSets.Add(addonSet);
        return addonSet;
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
    /// The card table scene: the player (whose initial deck is a_initialDeck), the menus (with the
    /// end of run's, the scoreboard and the pause menu as the start builds it), the decks and hands
    /// with the reward display, the map, the encounter panel, the challenge map, the sweep of the
    /// table, the token bowl and its floater, the 3D interface (card choice and zoom), the shop's
    /// interface, the cameras, the dealer, the voice, the music, the 2D interface with its nav bar,
    /// card panel and inventory screen, and the events.
    /// </summary>
    internal static void Table(params Card[] a_initialDeck)
    {
        CardSet initialDeck = AdventureScene.Prefab<CardSet>("InitialDeck", set => TestEngine.Set(set, "m_cardLinks", a_initialDeck.Select(c => new CardLink(c)).ToList()));
        CardSet initialLoadout = AdventureScene.Prefab<CardSet>("InitialLoadout");
        CardContainerLayout layout = AdventureScene.LayoutPrefab();
        AltCardBrowserLayout browserLayout = AdventureScene.Prefab<AltCardBrowserLayout>("BrowserLayout");
        UILabel valuePrefab = AdventureScene.Prefab<UILabel>("ShopValue");
        PlayerCounter counterPrefab = AdventureScene.Prefab<PlayerCounter>("PlayerCounter");
        Model dummyModel = AdventureScene.Prefab<Model>("DummyModel");
        MapLayoutSlot slotPrefab = AdventureScene.Prefab<MapLayoutSlot>("MapLayoutSlot", slot =>
        {
            slot.gameObject.AddComponent<UISelectable>();
            slot.gameObject.AddComponent<SimplePathNode>();
            TestEngine.Set(slot, "m_layoutPrefab", layout);
        });
        TokenNode nodePrefab = AdventureScene.Prefab<TokenNode>("TokenNode", node =>
        {
            Model model = node.gameObject.AddComponent<Model>();
            node.gameObject.AddComponent<Animator>();
            TestEngine.Set(node, "m_model", model);
            TestEngine.Set(node, "m_AnimationTransform", node.transform);
        });

        Player player = SceneLoader.Add<Player>(SceneLoader.Root("Player"));
        SceneLoader.Set(player, "m_initialDeck", initialDeck);
        SceneLoader.Set(player, "m_initialLoadout", initialLoadout);

        GameObject menus = SceneLoader.Root("MenuManager");
        MenuManager menuManager = SceneLoader.Add<MenuManager>(menus);
        SceneLoader.Set(menuManager, "m_mapMenu", Menu(menus, "MapMenu"));
        SceneLoader.Set(menuManager, "m_encounterMenu", Menu(menus, "EncounterMenu"));
        SceneLoader.Set(menuManager, "m_endRunMenuManager", SceneLoader.Add<EndRunMenuManager>(menus, "EndRunMenuManager"));
        Menu(menus, "PostMenu");
        Menu forfeitMenu = Menu(menus, "ForfeitMenu");
        EndRunMenu forfeit = SceneLoader.Add<EndRunMenu>(forfeitMenu.gameObject);
        SceneLoader.Set(forfeit, "m_titleLabel", Label(forfeitMenu.gameObject, "Title"));
        SceneLoader.Set(forfeit, "m_subtitleLabel", Label(forfeitMenu.gameObject, "Subtitle"));
        Menu scoreMenu = Menu(menus, "ScoreMenu");
        SceneLoader.Set(menuManager, "m_scoreMenu", scoreMenu);
        UIScoreDisplay scoreboard = SceneLoader.Add<UIScoreDisplay>(scoreMenu.gameObject, "Scoreboard");
        UISelectableGroup scoreButtons = SceneLoader.Add<UISelectableGroup>(scoreboard.gameObject, "Buttons");
        SceneLoader.Set(scoreboard, "m_selectableGroup", scoreButtons);
        foreach (string button in new[] { "m_continueButton", "m_restartButton", "m_companionButton" })
        {
            SceneLoader.Set(scoreboard, button, SceneLoader.Add<UISelectable>(scoreButtons.gameObject, button));
        }
        foreach (string label in new[] { "m_scoreLabel", "m_bestScoreLabel", "m_companionLabel" })
        {
            SceneLoader.Set(scoreboard, label, Label(scoreboard.gameObject, label));
        }
        SceneLoader.Set(scoreboard, "m_background", SceneLoader.Child(scoreboard.gameObject, "Background"));
        SceneLoader.Set(scoreboard, "m_bestScoreContainer", SceneLoader.Child(scoreboard.gameObject, "Best"));
        Menu activationMenu = Menu(menus, "TokenActivationMenu");
        Menu(menus, "TokenUnlockMenu");
        SceneLoader.Set(menuManager, "m_pauseMenuManager", PauseMenus.Build(menus));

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
        SceneLoader.Set(tableManager, "m_encounterPanel", SceneLoader.Add<EncounterPanel>(table, "EncounterPanel"));
        ChallengeMap challengeMap = SceneLoader.Add<ChallengeMap>(table, "ChallengeMap");
        SceneLoader.Add<UISelectableGroup>(challengeMap.gameObject);
        SceneLoader.Set(challengeMap, "m_challengeCardContainer", Container(challengeMap.gameObject, "ChallengeCards", layout));
        CardTable cardTable = SceneLoader.Add<CardTable>(table, "Table");
        AnimatedProp tableProp = SceneLoader.Add<AnimatedProp>(cardTable.gameObject, "Prop");
        SceneLoader.Set(tableProp, "m_model", Model(tableProp.gameObject));
        SceneLoader.Set(cardTable, "m_prop", tableProp);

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

        GameObject ui3d = SceneLoader.Root("UI3D");
        GameObject uiCamera = SceneLoader.Child(SceneLoader.Child(ui3d, "CameraRig"), "UICamera");
        uiCamera.AddComponent<Camera>();
        UI3D ui = SceneLoader.Add<UI3D>(ui3d);
        SceneLoader.Set(ui, "m_uiCamera", SceneLoader.Add<UICamera>(uiCamera));
        foreach (string fade in new[] { "m_blackFade", "m_darken", "m_darkenStrip" })
        {
            TransitionCounter counter = SceneLoader.Add<TransitionCounter>(ui3d, fade);
            SceneLoader.Set(counter, "m_transition", counter.gameObject.AddComponent<Transition>());
            SceneLoader.Set(ui, fade, counter);
        }
        SceneLoader.Set(ui, "m_cameraFade", SceneLoader.Add<CameraFade>(ui3d, "CameraFade"));
        // The row of cards to choose from, paged by its browser, and the zoom a card is examined
        // in.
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
        SceneLoader.Add<UIStrings>(SceneLoader.Root("UIStrings"));
        GameObject cameras = SceneLoader.Root("CardCamera");
        CardCamera cardCamera = SceneLoader.Add<CardCamera>(cameras);
        SceneLoader.Set(cardCamera, "m_startCamera", SceneLoader.Add<FixedCamera>(cameras, "StartCamera"));
        SceneLoader.Set(cardCamera, "m_mapCamera", SceneLoader.Add<FixedCamera>(cameras, "MapCamera"));

        Dealer dealer = SceneLoader.Add<Dealer>(SceneLoader.Root("Dealer"));
        SceneLoader.Set(dealer, "m_twitchDiscoBallModelOff", SceneLoader.Child(dealer.gameObject, "DiscoBallOff").transform);
        SceneLoader.Set(dealer, "m_model", Model(dealer.gameObject));
        SceneLoader.Add<Voice>(SceneLoader.Root("Voice"));
        MusicManager music = SceneLoader.Add<MusicManager>(SceneLoader.Root("MusicManager"));
        SoundGroup[] channels = new SoundGroup[2];
        for (int i = 0; i < channels.Length; i++)
        {
            channels[i] = SceneLoader.Add<SoundGroup>(music.gameObject, "Channel " + i);
            SceneLoader.Set(channels[i], "m_instances", new[] { channels[i].gameObject.AddComponent<AudioSource>() });
        }
        SceneLoader.Set(music, "m_channels", channels);

        // The 2D interface with its primary nav bar.
        UIManager uiManager = SceneLoader.Add<UIManager>(SceneLoader.Root("UIManager"));
        SceneLoader.Set(uiManager, "m_uiEffects", SceneLoader.Add<EffectSet>(uiManager.gameObject, "Effects"));
        SceneLoader.Set(uiManager, "m_dummyModelPrefab", dummyModel);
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
        CardInfoPanel infoPanel = SceneLoader.Add<CardInfoPanel>(ui2d, "NewCardInfoPanel");
        SceneLoader.Set(infoPanel, "m_transition", SceneLoader.Add<Transition>(infoPanel.gameObject, "Fade"));
        SceneLoader.Set(ui2D, "m_newCardInfoPanel", infoPanel);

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
        TableScene.Events();
        SceneLoader.Add<CardTableLoader>(SceneLoader.Root("CardTableLoader"));
        SceneLoader.Load();
    }

    /// <summary>
    /// The Game object with one object for each of a_states, the first its initial state. The
    /// game starts on the next frame.
    /// </summary>
    internal static Game Game(params Type[] a_states)
    {
        GameObject gameObject = SceneLoader.Root("Game");
        Game game = SceneLoader.Add<Game>(gameObject);
        List<GameState> states = new List<GameState>();
        foreach (Type type in a_states)
        {
            GameObject stateObject = SceneLoader.Child(gameObject, type.Name);
            stateObject.SetActive(false);
            GameState state = (GameState)SceneLoader.Add(stateObject, type);
            if (state is GameState_TokenUnlock)
            {
                SceneLoader.Set(state, "m_menu", Menu("TokenUnlockMenu"));
            }
            if (state is GameState_Post)
            {
                SceneLoader.Set(state, "m_defaultMenu", Menu("PostMenu"));
                SceneLoader.Set(state, "m_forfeitMenu", Menu("ForfeitMenu").GetComponent<EndRunMenu>());
                SceneLoader.Set(state, "m_blackBackgroundTransition", SceneLoader.Add<Transition>(stateObject, "BlackBackground"));
                SceneLoader.Set(state, "m_bleedTransition", SceneLoader.Add<Transition>(stateObject, "Bleed"));
                SceneLoader.Set(state, "m_cardTableDiscard", UnityEngine.Object.FindObjectOfType<CardTableDiscard>());
            }
            if (state is GameState_Map)
            {
                SceneLoader.Set(state, "m_skipSelectable", SceneLoader.Add<UISelectable>(stateObject, "Skip"));
                SceneLoader.Set(state, "m_dealAnimationCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            }
            states.Add(state);
        }
        // What GameState_Profile does before it goes on to GameState_Start.
        ChallengeManager.Instance.PopulateChallengeSets();
        ShardManager.Instance.LoadShards(ProfileManager.Instance.Profile.SaveData);

        SceneLoader.Set(game, "m_gameStates", states.ToArray());
        SceneLoader.Set(game, "m_initialGameState", states[0]);
        SceneLoader.Load();
        return game;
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

    /// <summary>
    /// The menu manager's menu of that name.
    /// </summary>
    internal static Menu Menu(string a_name)
    {
        return Array.Find(MenuManager.Instance.GetComponentsInChildren<Menu>(true), m => m.name == a_name);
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
