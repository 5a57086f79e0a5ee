using System.Collections.Generic;
using System.Linq;
using Fentera.Data;
using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

/// <summary>
/// A run's map: dealt as the game state of the map starts a new dungeon, moved on by choosing a
/// slot, and the encounter met there run to its page, whose option the player picks.
/// </summary>
public class MapEncounterTests
{
    private static void Click(Component a_component)
    {
        a_component.gameObject.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// A gold task of the encounter tree: adds a_gold to the player's gold.
    /// </summary>
    private static ActionNode GoldNode(EncounterTree a_tree, int a_gold)
    {
        ActionNode node = a_tree.AddNode<ActionNode>();
        SetGoldTask task = new SetGoldTask();
        task.Operation = ParadoxNotion.OperationMethod.Add;
        task.valueB = new BBParameter<int>(a_gold);
        task.m_announce = new BBParameter<bool>(false);
        node.m_action = task;
        return node;
    }

    [Fact]
    public void TheMapDealtMovesOnToAnEncounterWhosePageRunsTheOptionPicked()
    {
        TableScene.Fresh();
        using (AssetBundleTests.BundleFolder folder = new AssetBundleTests.BundleFolder())
        {
            Run(folder);
        }
    }

    private static void Run(AssetBundleTests.BundleFolder a_folder)
    {
        TableScene.Interface("m_mapMenu", "m_encounterMenu");
        CardCamera cardCamera = TableScene.Cameras("m_mapCamera");
        // The dealer's animations that the deal waits for.
        TableScene.TableCast("DealTamperEnd");
        SceneLoader.Add<Player>(SceneLoader.Root("Player"));
        SceneLoader.Add<AssetBundleManager>(SceneLoader.Root("AssetBundleManager"));
        SceneLoader.Add<CardTableLoader>(SceneLoader.Root("CardTableLoader"));
        TableScene.Decks();
        TableScene.Events();

        // The encounter: a page with two options, 5 gold or 50 gold.
        EncounterTree tree = (EncounterTree)ScriptableObject.CreateInstance(typeof(EncounterTree));
        PageNode page = tree.AddNode<PageNode>();
        tree.ConnectNodes(page, GoldNode(tree, 5));
        tree.ConnectNodes(page, GoldNode(tree, 50));
        GameObject encounterPrefab = SceneLoader.Prefab("Treasure");
        Encounter encounter = SceneLoader.Add<Encounter>(encounterPrefab);
        SceneLoader.Set(encounter, "m_id", "treasure");
        encounter.graph = tree;
        a_folder.Register("encounters", "Treasure", encounterPrefab);
        EncounterCard treasure = CardFixture.Prefab<EncounterCard>("treasure", c => SceneLoader.Set(c, "m_encounter", "encounters:Treasure"));

        // The dungeon's one layout: the entry (1, 1), the treasure's slot above it and a room beside it
        // that the dungeon's encounters fill.
        MapLayoutDefinition definition = SceneLoader.Add<MapLayoutDefinition>(SceneLoader.Prefab("TwoRooms"));
        SceneLoader.Set(definition, "m_id", "TwoRooms");
        SceneLoader.Set(definition, "m_assetGuid", "TwoRooms-guid");
        MapLayoutData layoutData = definition.Data;
        layoutData.GridWidth = 3;
        layoutData.GridHeight = 2;
        layoutData.SlotData = new[]
        {
            new MapSlotData { X = 1, Y = 0, AllowedCategories = MapLayoutSlot.Category.Encounter, CardData = new List<CardData> { new CardData { Id = "treasure" } } },
            new MapSlotData { X = 1, Y = 1, AllowedCategories = MapLayoutSlot.Category.Unmarked },
            new MapSlotData { X = 2, Y = 1, AllowedCategories = MapLayoutSlot.Category.Encounter },
        };
        layoutData.EntrySlotIndex = 1;
        MapLayoutSet layoutSet = SceneLoader.Add<MapLayoutSet>(SceneLoader.Prefab("Layouts"));
        SceneLoader.Set(layoutSet, "m_id", "Layouts");
        SceneLoader.Set(layoutSet, "m_assetGuid", "Layouts-guid");
        MapLayoutSet.Entry entry = new MapLayoutSet.Entry();
        entry.Definition = definition;
        layoutSet.Entries.Add(entry);
        AssetManager.Instance.MapLayoutSets.Add(layoutSet);
        AssetManager.Instance.MapLayoutDefinitions.Add(definition);
        // The entrance, and the dungeon's fallback encounter: a card of no encounter.
        EncounterCard entrance = CardFixture.Prefab<EncounterCard>("entrance");
        Dungeon dungeonPrefab = SceneLoader.Add<Dungeon>(SceneLoader.Prefab("Dungeon"));
        SceneLoader.Set(dungeonPrefab, "m_entranceCardLink", new CardLink(entrance));
        SceneLoader.Set(dungeonPrefab, "m_mapLayoutSetLinks", new List<MapLayoutSetLink> { new MapLayoutSetLink(layoutSet) });
        Challenge challengePrefab = SceneLoader.Add<Challenge>(SceneLoader.Prefab("Challenge"));
        SceneLoader.Set(challengePrefab, "m_data", new ChallengeData { Id = "crypt" });
        SceneLoader.Set(challengePrefab, "m_dungeonPrefab", dungeonPrefab);
        ChallengeCard challengeCard = CardFixture.Prefab<ChallengeCard>("crypt", c => SceneLoader.Set(c, "m_challengePrefab", challengePrefab));

        // The card table: the map with its slot and counter prefabs, the panel that shows
        // encounters with two options, and the ring that cards are dealt through.
        GameObject tableObject = SceneLoader.Root("CardTable");
        SceneLoader.Set(SceneLoader.Add<CardTable>(tableObject), "m_prop", SceneLoader.Add<AnimatedProp>(tableObject, "Prop"));
        CardTableManager tableManager = SceneLoader.Add<CardTableManager>(tableObject);
        DeckTamperer tamperer = SceneLoader.Add<DeckTamperer>(tableObject);
        SceneLoader.Set(tamperer, "m_deckChangesDeck", TableScene.Container(tableObject, "DeckChanges"));
        GameObject mapObject = SceneLoader.Child(tableObject, "Map");
        SceneLoader.Add<UISelectableGroup>(mapObject);
        Map map = SceneLoader.Add<Map>(mapObject);
        CardContainerLayout slotLayout = SceneLoader.Add<CardContainerLayout>(SceneLoader.Prefab("SlotLayout"));
        MapLayoutSlot slotPrefab = SceneLoader.Add<MapLayoutSlot>(SceneLoader.Prefab("MapLayoutSlot"));
        SceneLoader.Add<UISelectable>(slotPrefab.gameObject);
        SceneLoader.Add<SimplePathNode>(slotPrefab.gameObject);
        SceneLoader.Set(slotPrefab, "m_layoutPrefab", slotLayout);
        SceneLoader.Set(map, "m_mapLayoutSlotPrefab", slotPrefab);
        SceneLoader.Set(map, "m_playerCounterPrefab", SceneLoader.Add<PlayerCounter>(SceneLoader.Prefab("PlayerCounter")));
        SceneLoader.Set(map, "m_pathfinder", new SimplePathFinder());
        SceneLoader.Set(map, "m_layoutLocation", mapObject.transform);
        SceneLoader.Set(map, "m_playerCounterStartPos", SceneLoader.Child(mapObject, "CounterStart").transform);
        SceneLoader.Set(tableManager, "m_map", map);
        GameObject panelObject = SceneLoader.Child(tableObject, "EncounterPanel");
        EncounterPanel panel = SceneLoader.Add<EncounterPanel>(panelObject);
        UILabel pageLabel = SceneLoader.Add<UILabel>(panelObject, "Page");
        SceneLoader.Add<UILocalize>(pageLabel.gameObject);
        SceneLoader.Set(panel, "m_pageLabel", pageLabel);
        UISelectableGroup options = SceneLoader.Add<UISelectableGroup>(panelObject, "Options");
        UISelectable[] optionButtons = { SceneLoader.Add<UISelectable>(options.gameObject, "Option0"), SceneLoader.Add<UISelectable>(options.gameObject, "Option1") };
        optionButtons[1].transform.localPosition = new Vector3(0f, -1f, 0f);
        SceneLoader.Set(panel, "m_optionGroup", options);
        SceneLoader.Set(panel, "m_options", optionButtons);
        SceneLoader.Set(tableManager, "m_encounterPanel", panel);
        GameObject ringObject = SceneLoader.Child(tableObject, "DealRing");
        DealSequenceCardContainerController ring = SceneLoader.Add<DealSequenceCardContainerController>(ringObject);
        SceneLoader.Set(ring, "m_container", TableScene.Container(ringObject, "Cards"));
        SceneLoader.Set(ring, "m_cardParticleWorld", SceneLoader.Add<Fentera.Particles.CardParticleWorld>(ringObject, "World"));
        SceneLoader.Set(ring, "m_orbitForce", SceneLoader.Add<Fentera.Particles.Forces.CardParticleOrbitForce>(ringObject, "Orbit"));
        SceneLoader.Set(tableManager, "m_cardController", ring);
        GameObject tokensObject = SceneLoader.Root("TokenManager");
        TokenManager tokens = SceneLoader.Add<TokenManager>(tokensObject);
        foreach (string field in new[] { "m_challengeCardContainer", "m_equipmentCardContainer", "m_encounterCardContainer" })
        {
            SceneLoader.Set(tokens, field, TableScene.Container(tokensObject, field));
        }
        SceneLoader.Add<ShardManager>(SceneLoader.Root("ShardManager"));

        // The deck builder the deal takes its decks from (none here).
        GameObject builderObject = SceneLoader.Root("DeckBuilder");
        DeckBuilder deckBuilder = SceneLoader.Add<DeckBuilder>(builderObject);
        SceneLoader.Set(deckBuilder, "m_stateMachine", SceneLoader.Add<DeckBuilderStateMachine>(builderObject, "States"));
        SceneLoader.Set(deckBuilder, "m_modeSelectableGroup", SceneLoader.Add<UISelectableGroup>(builderObject, "Modes"));
        ChallengeManager challengeManager = SceneLoader.Add<ChallengeManager>(SceneLoader.Root("ChallengeManager"));
        ChallengeSet set = SceneLoader.Add<ChallengeSet>(SceneLoader.Prefab("ChallengeSet_Game"));
        SceneLoader.Set(set, "m_id", "ChallengeSet_Game");
        SceneLoader.Set(set, "m_assetGuid", "ChallengeSet_Game-guid");
        ChallengeTier tier = SceneLoader.Add<ChallengeTier>(set.gameObject, "Tier");
        SceneLoader.Set(tier, "m_challengeCardPrefabs", new List<ChallengeCard> { challengeCard });
        set.ChallengeTiers.Add(tier);
        AssetManager.Instance.ChallengeSets.Add(set);
        CardSet fallback = SceneLoader.Add<CardSet>(SceneLoader.Prefab("Fallback"));
        SceneLoader.Set(fallback, "m_cardLinks", new List<CardLink> { new CardLink(entrance) });
        SceneLoader.Set(challengeManager, "m_defaultFallbackCardSet", fallback);
        GameObject challengeMapObject = SceneLoader.Root("ChallengeMap");
        ChallengeMap challengeMap = SceneLoader.Add<ChallengeMap>(challengeMapObject);
        SceneLoader.Set(challengeMap, "m_challengeCardContainer", TableScene.Container(challengeMapObject, "ChallengeCards"));
        SceneLoader.Set(challengeMap, "m_locations", SceneLoader.Add<ChallengeMapLocations>(challengeMapObject, "Locations"));

        // The game, entering the map once the challenge is made.
        GameObject gameObject = SceneLoader.Root("Game");
        Game game = SceneLoader.Add<Game>(gameObject);
        GameState_Map mapState = SceneLoader.Add<GameState_Map>(gameObject, "Map");
        SceneLoader.Set(mapState, "m_skipSelectable", SceneLoader.Add<UISelectable>(gameObject, "Skip"));
        SceneLoader.Set(mapState, "m_dealAnimationCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
        SceneLoader.Set(game, "m_gameStates", new GameState[] { mapState });
        SceneLoader.Set(game, "m_initialGameState", mapState);
        SceneLoader.Load();
        // As GameState_Profile, GameState_Start, then the challenge map do.
        challengeManager.PopulateChallengeSets();
        Player.Instance.Init();
        ((ChallengeCard)Card.Create(challengeCard, challengeMap.ChallengeCardContainer, true)).CreateChallenge();

        EngineLoop.RunFrames(600);
        TableScene.AssertNoErrors();
        MapLayout layout = map.MapLayout;
        Assert.NotNull(layout);
        MapLayoutSlot room = layout.GetSlot(1, 0);
        Assert.Same(layout.Entry, map.PlayerCounter.CurrentSlot);
        Assert.Equal("treasure", room.TopCard.CardData.Id);
        Assert.Same(map.SelectableGroup, UISelectionManager.GetSelection(SelectionCategory.Main).SelectedGroup);

        Click(room.Selectable);
        EngineLoop.RunFrames(300);
        TableScene.AssertNoErrors();
        Assert.Same(room, map.PlayerCounter.CurrentSlot);
        Assert.NotNull(Encounter.Instance);
        Assert.Same(options, UISelectionManager.GetSelection(SelectionCategory.Main).SelectedGroup);

        // The second option (navigated to) is picked: 50 gold.
        UIInputManager.OnNavigate(InputButton.Down);
        Click(optionButtons[1]);
        EngineLoop.RunFrames(300);
        TableScene.AssertNoErrors();
        Assert.Equal(50, Player.Instance.Gold.Get());
        Assert.Null(Encounter.Instance);
        Assert.Same(map.SelectableGroup, UISelectionManager.GetSelection(SelectionCategory.Main).SelectedGroup);
    }
}
