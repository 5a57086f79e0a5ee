using System.Collections.Generic;
using Fentera.Data;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// A run on the card table, built as the scenes and asset bundles hold it: a challenge whose
/// dungeon's one layout has the entry (1, 1), the room above it (1, 0) that holds the encounter's
/// card, and a room beside the entry (2, 1) that the dungeon's fallback card fills; the table with
/// its map, encounter panel (two options), deal ring and minigame props; the game entering its map
/// state. Start deals the map; EnterRoom moves the player to the encounter's room.
/// </summary>
internal class RunScene
{
    public Game Game;
    public Map Map;
    public UISelectableGroup Options;
    public UISelectable[] OptionButtons;
    public ChallengeMap ChallengeMap;
    public ChallengeManager ChallengeManager;
    public ChallengeCard ChallengeCard;
    public DiceRoller DiceRoller;
    public WheelOfFortune Wheel;
    public Pendulum Pendulum;

    public MapLayoutSlot Room
    {
        get { return Map.MapLayout.GetSlot(1, 0); }
    }

    public static void Click(Component a_component)
    {
        a_component.gameObject.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
    }

    public static UISelectableGroup SelectedGroup
    {
        get { return UISelectionManager.GetSelection(SelectionCategory.Main).SelectedGroup; }
    }

    /// <summary>
    /// An encounter tree as its asset holds it.
    /// </summary>
    public static EncounterTree Tree()
    {
        return (EncounterTree)ScriptableObject.CreateInstance(typeof(EncounterTree));
    }

    /// <summary>
    /// The node of a_tree that runs a_task.
    /// </summary>
    public static ActionNode Action(EncounterTree a_tree, ActionTask a_task)
    {
        ActionNode node = a_tree.AddNode<ActionNode>();
        node.m_action = a_task;
        return node;
    }

    /// <summary>
    /// The scene, with the encounter of a_tree (in the "encounters" bundle; a_blackboard gives its
    /// blackboard's variables) on the room's card.
    /// </summary>
    public static RunScene Build(AssetBundleTests.BundleFolder a_folder, EncounterTree a_tree, System.Action<Blackboard> a_blackboard = null)
    {
        RunScene scene = new RunScene();
        TableScene.Interface("m_mapMenu", "m_encounterMenu", "m_diceTaskMenu", "m_wheelMenu", "m_pendulumMenu");
        TableScene.Cameras("m_mapCamera", "m_diceCamera", "m_diceSelectCamera", "m_wheelCamera", "m_pendulumCamera");
        // The dealer's animations that the game waits for: the end of the deal's tamper, and the
        // flick that spins the wheel (its event "wheel_spin").
        AnimationClip flick = new AnimationClip { name = "WheelFlick", length = 0.5f };
        flick.AddEvent(new AnimationEvent { time = 0.25f, functionName = "AnimatorEvent", stringParameter = "wheel_spin" });
        Dealer dealer = TableScene.TableCast("DealTamperEnd");
        RuntimeAnimatorController dealerController = dealer.GetComponentInChildren<Animator>(true).runtimeAnimatorController;
        dealerController.animationClips = new List<AnimationClip>(dealerController.animationClips) { flick }.ToArray();
        SceneLoader.Add<Player>(SceneLoader.Root("Player"));
        SceneLoader.Add<AssetBundleManager>(SceneLoader.Root("AssetBundleManager"));
        SceneLoader.Add<CardTableLoader>(SceneLoader.Root("CardTableLoader"));
        SceneLoader.Add<UIStrings>(SceneLoader.Root("UIStrings"));
        DeckManager decks = TableScene.Decks();
        TableScene.Events();

        // The encounter, on the room's card.
        GameObject encounterPrefab = SceneLoader.Prefab("Room");
        Encounter encounter = SceneLoader.Add<Encounter>(encounterPrefab);
        SceneLoader.Set(encounter, "m_id", "room");
        Blackboard blackboard = SceneLoader.Add<Blackboard>(encounterPrefab);
        if (a_blackboard != null)
        {
            a_blackboard(blackboard);
        }
        encounter.graph = a_tree;
        a_folder.Register("encounters", "Room", encounterPrefab);
        CardFixture.Prefab<EncounterCard>("room", c => SceneLoader.Set(c, "m_encounter", "encounters:Room"));

        // The dungeon's one layout.
        MapLayoutDefinition definition = SceneLoader.Add<MapLayoutDefinition>(SceneLoader.Prefab("ThreeRooms"));
        SceneLoader.Set(definition, "m_id", "ThreeRooms");
        SceneLoader.Set(definition, "m_assetGuid", "ThreeRooms-guid");
        MapLayoutData layoutData = definition.Data;
        layoutData.GridWidth = 3;
        layoutData.GridHeight = 2;
        layoutData.SlotData = new[]
        {
            new MapSlotData { X = 1, Y = 0, AllowedCategories = MapLayoutSlot.Category.Encounter, CardData = new List<CardData> { new CardData { Id = "room" } } },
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
        // The wheel's speeds, the same at every difficulty.
        WheelSpinDifficulty wheelSpin = SceneLoader.Add<WheelSpinDifficulty>(SceneLoader.Prefab("WheelSpin"));
        SceneLoader.Set(wheelSpin, "m_id", "WheelSpin");
        SceneLoader.Set(wheelSpin, "m_assetGuid", "WheelSpin-guid");
        SceneLoader.Set(wheelSpin, "m_turnDuration", 1f);
        SceneLoader.Set(wheelSpin, "m_outDuration", 1f);
        AssetManager.Instance.WheelSpinDifficulties.Add(wheelSpin);
        foreach (string field in new[] { "m_easyWheelSpinLink", "m_mediumWheelSpinLink", "m_hardWheelSpinLink", "m_veryHardWheelSpinLink", "m_superHardWheelSpinLink" })
        {
            WheelSpinDifficultyLink link = new WheelSpinDifficultyLink();
            link.Set(wheelSpin);
            SceneLoader.Set(dungeonPrefab, field, link);
        }
        Challenge challengePrefab = SceneLoader.Add<Challenge>(SceneLoader.Prefab("Challenge"));
        SceneLoader.Set(challengePrefab, "m_data", new ChallengeData { Id = "crypt" });
        SceneLoader.Set(challengePrefab, "m_dungeonPrefab", dungeonPrefab);
        scene.ChallengeCard = CardFixture.Prefab<ChallengeCard>("crypt", c => SceneLoader.Set(c, "m_challengePrefab", challengePrefab));
        ChallengeSet set = SceneLoader.Add<ChallengeSet>(SceneLoader.Prefab("ChallengeSet_Game"));
        SceneLoader.Set(set, "m_id", "ChallengeSet_Game");
        SceneLoader.Set(set, "m_assetGuid", "ChallengeSet_Game-guid");
        ChallengeTier tier = SceneLoader.Add<ChallengeTier>(set.gameObject, "Tier");
        SceneLoader.Set(tier, "m_challengeCardPrefabs", new List<ChallengeCard> { scene.ChallengeCard });
        set.ChallengeTiers.Add(tier);
        AssetManager.Instance.ChallengeSets.Add(set);
        scene.ChallengeManager = SceneLoader.Add<ChallengeManager>(SceneLoader.Root("ChallengeManager"));
        CardSet fallback = SceneLoader.Add<CardSet>(SceneLoader.Prefab("Fallback"));
        SceneLoader.Set(fallback, "m_cardLinks", new List<CardLink> { new CardLink(entrance) });
        SceneLoader.Set(scene.ChallengeManager, "m_defaultFallbackCardSet", fallback);
        GameObject challengeMapObject = SceneLoader.Root("ChallengeMap");
        scene.ChallengeMap = SceneLoader.Add<ChallengeMap>(challengeMapObject);
        SceneLoader.Set(scene.ChallengeMap, "m_challengeCardContainer", TableScene.Container(challengeMapObject, "ChallengeCards"));
        SceneLoader.Set(scene.ChallengeMap, "m_locations", SceneLoader.Add<ChallengeMapLocations>(challengeMapObject, "Locations"));

        // The card table: the map with its slot and counter prefabs, the panel that shows
        // encounters, the ring that cards are dealt through, the dice game and the pendulum.
        GameObject tableObject = SceneLoader.Root("CardTable");
        CardTable table = SceneLoader.Add<CardTable>(tableObject);
        SceneLoader.Set(table, "m_prop", SceneLoader.Add<AnimatedProp>(tableObject, "Prop"));
        CardTableManager tableManager = SceneLoader.Add<CardTableManager>(tableObject);
        DeckTamperer tamperer = SceneLoader.Add<DeckTamperer>(tableObject);
        SceneLoader.Set(tamperer, "m_deckChangesDeck", TableScene.Container(tableObject, "DeckChanges"));
        GameObject mapObject = SceneLoader.Child(tableObject, "Map");
        SceneLoader.Add<UISelectableGroup>(mapObject);
        scene.Map = SceneLoader.Add<Map>(mapObject);
        CardContainerLayout slotLayout = SceneLoader.Add<CardContainerLayout>(SceneLoader.Prefab("SlotLayout"));
        MapLayoutSlot slotPrefab = SceneLoader.Add<MapLayoutSlot>(SceneLoader.Prefab("MapLayoutSlot"));
        SceneLoader.Add<UISelectable>(slotPrefab.gameObject);
        SceneLoader.Add<SimplePathNode>(slotPrefab.gameObject);
        SceneLoader.Set(slotPrefab, "m_layoutPrefab", slotLayout);
        SceneLoader.Set(scene.Map, "m_mapLayoutSlotPrefab", slotPrefab);
        SceneLoader.Set(scene.Map, "m_playerCounterPrefab", SceneLoader.Add<PlayerCounter>(SceneLoader.Prefab("PlayerCounter")));
        SceneLoader.Set(scene.Map, "m_pathfinder", new SimplePathFinder());
        SceneLoader.Set(scene.Map, "m_layoutLocation", mapObject.transform);
        SceneLoader.Set(scene.Map, "m_playerCounterStartPos", SceneLoader.Child(mapObject, "CounterStart").transform);
        SceneLoader.Set(tableManager, "m_map", scene.Map);
        GameObject panelObject = SceneLoader.Child(tableObject, "EncounterPanel");
        EncounterPanel panel = SceneLoader.Add<EncounterPanel>(panelObject);
        UILabel pageLabel = SceneLoader.Add<UILabel>(panelObject, "Page");
        SceneLoader.Add<UILocalize>(pageLabel.gameObject);
        SceneLoader.Set(panel, "m_pageLabel", pageLabel);
        scene.Options = SceneLoader.Add<UISelectableGroup>(panelObject, "Options");
        scene.OptionButtons = new[] { SceneLoader.Add<UISelectable>(scene.Options.gameObject, "Option0"), SceneLoader.Add<UISelectable>(scene.Options.gameObject, "Option1") };
        scene.OptionButtons[1].transform.localPosition = new Vector3(0f, -1f, 0f);
        SceneLoader.Set(panel, "m_optionGroup", scene.Options);
        SceneLoader.Set(panel, "m_options", scene.OptionButtons);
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

        // The dice game: its roller with a die prefab, and the dice panel of the 2D interface.
        GameObject diceObject = SceneLoader.Child(tableObject, "DiceGame");
        DiceGame diceGame = SceneLoader.Add<DiceGame>(diceObject);
        Die diePrefab = SceneLoader.Add<Die>(SceneLoader.Prefab("Die"));
        SceneLoader.Add<UISelectable>(diePrefab.gameObject);
        GameObject rollerObject = SceneLoader.Child(diceObject, "Roller");
        SceneLoader.Add<UISelectableGroup>(rollerObject);
        scene.DiceRoller = SceneLoader.Add<DiceRoller>(rollerObject);
        SceneLoader.Set(scene.DiceRoller, "m_diePrefab", diePrefab);
        SceneLoader.Set(scene.DiceRoller, "m_gatherPoint", SceneLoader.Child(rollerObject, "Gather").transform);
        SceneLoader.Set(scene.DiceRoller, "m_rollArea", SceneLoader.Child(rollerObject, "RollArea").transform);
        SceneLoader.Set(scene.DiceRoller, "m_alignPoint", SceneLoader.Child(rollerObject, "Align").transform);
        SceneLoader.Set(diceGame, "m_diceRoller", scene.DiceRoller);
        SceneLoader.Set(table, "m_diceGame", diceGame);
        DiceRollStatus diceStatus = SceneLoader.Add<DiceRollStatus>(TableScene.Interface2D.gameObject, "DiceRollStatus");
        foreach (string label in new[] { "m_targetLabel", "m_totalLabel", "m_rollsLabel" })
        {
            SceneLoader.Set(diceStatus, label, SceneLoader.Add<UILabel>(diceStatus.gameObject, label));
        }
        SceneLoader.Set(TableScene.Interface2D, "m_diceRollStatus", diceStatus);

        // The wheel on the wheel spin container, of at least four segments, with its stop input.
        GameObject wheelObject = SceneLoader.Child(tableObject, "WheelSpin");
        UISelectableGroup wheelInput = SceneLoader.Add<UISelectableGroup>(wheelObject);
        SceneLoader.Set(wheelInput, "m_defaultSelectable", SceneLoader.Add<UISelectable>(wheelObject, "Stop"));
        CardContainer wheelContainer = SceneLoader.Add<CardContainer>(wheelObject);
        SceneLoader.Set(wheelContainer, "m_layoutPrefab", SceneLoader.Add<WheelSpinLayout>(SceneLoader.Prefab("WheelSpinLayout")));
        scene.Wheel = SceneLoader.Add<WheelOfFortune>(wheelObject);
        SceneLoader.Set(scene.Wheel, "m_config", new WheelOfFortuneConfig { MinSegments = 4 });
        SceneLoader.Set(decks, "m_wheelSpinContainer", wheelContainer);

        // The pendulum: its arm and beam swing on the pivot, its zone groups are made under the
        // zone holder from 5-zone arcs of radius 1 below the pivot, and the beam's rays start on
        // the arm at that radius. Every difficulty gives a sweep of one second.
        PendulumSwingDifficulty difficulty = SceneLoader.Add<PendulumSwingDifficulty>(SceneLoader.Prefab("Easy"));
        SceneLoader.Set(difficulty, "m_id", "easy");
        SceneLoader.Set(difficulty, "m_assetGuid", "easy-guid");
        SceneLoader.Set(difficulty, "m_time", 1f);
        AssetManager.Instance.PendulumSwingDifficulties.Add(difficulty);
        PendulumArc arcPrefab = SceneLoader.Add<PendulumArc>(SceneLoader.Prefab("Arc5"));
        BoxCollider box = SceneLoader.Add<BoxCollider>(arcPrefab.gameObject);
        box.center = new Vector3(0f, -1f, 0f);
        box.size = new Vector3(0.24f, 0.3f, 0.1f);
        SceneLoader.Set(arcPrefab, "m_highlight", SceneLoader.Child(arcPrefab.gameObject, "Highlight"));
        GameObject pendulumObject = SceneLoader.Child(tableObject, "Pendulum");
        SceneLoader.Add<Model>(pendulumObject, "Model");
        scene.Pendulum = SceneLoader.Add<Pendulum>(pendulumObject);
        UISelectableGroup pendulumInput = SceneLoader.Add<UISelectableGroup>(pendulumObject, "Input");
        SceneLoader.Set(pendulumInput, "m_defaultSelectable", SceneLoader.Add<UISelectable>(pendulumInput.gameObject, "Stop"));
        SceneLoader.Set(scene.Pendulum, "m_selectableGroup", pendulumInput);
        GameObject pivot = SceneLoader.Child(pendulumObject, "Pivot");
        SceneLoader.Set(scene.Pendulum, "m_effectSet", SceneLoader.Add<EffectSet>(pendulumObject, "EffectSet"));
        SceneLoader.Set(scene.Pendulum, "m_pivot", pivot.transform);
        SceneLoader.Set(scene.Pendulum, "m_rayPivot", SceneLoader.Child(pivot, "RayPivot").transform);
        SceneLoader.Set(scene.Pendulum, "m_rayOriginOffset", new Vector3(0f, -1f, 1f));
        SceneLoader.Set(scene.Pendulum, "m_raycastSpacing", 0.1f);
        SceneLoader.Set(scene.Pendulum, "m_zoneHolder", SceneLoader.Child(pendulumObject, "Zones").transform);
        SceneLoader.Set(scene.Pendulum, "m_zoneGroupPrefab", SceneLoader.Add<PendulumZoneGroup>(SceneLoader.Prefab("ZoneGroup")));
        SceneLoader.Set(scene.Pendulum, "m_pieces", new[] { new Pendulum.PendulumPieces { m_arc5 = arcPrefab } });
        SceneLoader.Set(scene.Pendulum, "m_results", new Pendulum.PendulumResults
        {
            m_failure = SceneLoader.Child(pendulumObject, "Failure"),
            m_hugeFailure = SceneLoader.Child(pendulumObject, "HugeFailure"),
            m_success = SceneLoader.Child(pendulumObject, "Success"),
            m_hugeSuccess = SceneLoader.Child(pendulumObject, "HugeSuccess"),
        });
        MeshRenderer arm = SceneLoader.Add<MeshRenderer>(pivot, "Arm");
        arm.sharedMaterial = new Material((Shader)null);
        SceneLoader.Set(scene.Pendulum, "m_pendulumArm", new Pendulum.PendulumArm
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
            PendulumSwingDifficultyLink link = new PendulumSwingDifficultyLink();
            link.Set(difficulty);
            SceneLoader.Set(scene.Pendulum, field, link);
        }
        SceneLoader.Set(table, "m_pendulum", scene.Pendulum);

        // The deck builder the deal takes its decks from (none here).
        GameObject builderObject = SceneLoader.Root("DeckBuilder");
        DeckBuilder deckBuilder = SceneLoader.Add<DeckBuilder>(builderObject);
        SceneLoader.Set(deckBuilder, "m_stateMachine", SceneLoader.Add<DeckBuilderStateMachine>(builderObject, "States"));
        SceneLoader.Set(deckBuilder, "m_modeSelectableGroup", SceneLoader.Add<UISelectableGroup>(builderObject, "Modes"));

        // The game, entering the map once the challenge is made.
        GameObject gameObject = SceneLoader.Root("Game");
        scene.Game = SceneLoader.Add<Game>(gameObject);
        GameState_Map mapState = SceneLoader.Add<GameState_Map>(gameObject, "Map");
        SceneLoader.Set(mapState, "m_skipSelectable", SceneLoader.Add<UISelectable>(gameObject, "Skip"));
        SceneLoader.Set(mapState, "m_dealAnimationCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
        SceneLoader.Set(scene.Game, "m_gameStates", new GameState[] { mapState });
        SceneLoader.Set(scene.Game, "m_initialGameState", mapState);
        return scene;
    }

    /// <summary>
    /// Loads the scene, makes the challenge as the challenge map does and runs the frames of the
    /// map's deal, up to the player's first choice of a slot.
    /// </summary>
    public void Start()
    {
        SceneLoader.Load();
        // As GameState_Profile, GameState_Start, then the challenge map do.
        ChallengeManager.PopulateChallengeSets();
        Player.Instance.Init();
        ((ChallengeCard)Card.Create(ChallengeCard, ChallengeMap.ChallengeCardContainer, true)).CreateChallenge();
        EngineLoop.RunFrames(600);
    }

    /// <summary>
    /// The player chooses the encounter's room and the counter goes there.
    /// </summary>
    public void EnterRoom()
    {
        Click(Room.Selectable);
        EngineLoop.RunFrames(300);
    }
}
