using System.Collections.Generic;
using Fentera.Data;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// A run on the card table (CardTableScene), in progress in the profile file as an earlier session
/// saved it, and taken up with the start screen's Continue: the run of the challenge "crypt",
/// whose dungeon's level is laid out in three rooms: the entry (1, 1), where the player stands,
/// the room above it (1, 0), which holds the encounter's card, and the room beside the entry
/// (2, 1), which holds the dungeon's entrance card. Start takes the run up to the map; EnterRoom
/// moves the player to the encounter's room.
/// </summary>
internal class RunScene
{
    public ChallengeCard ChallengeCard;

    public Map Map
    {
        get { return global::Map.Instance; }
    }

    public MapLayoutSlot Room
    {
        get { return Map.MapLayout.GetSlot(1, 0); }
    }

    /// <summary>
    /// The encounter panel's options.
    /// </summary>
    public UISelectable[] OptionButtons
    {
        get { return Object.FindObjectOfType<EncounterPanel>().GetComponentsInChildren<UISelectable>(); }
    }

    public UISelectableGroup Options
    {
        get { return OptionButtons[0].Group; }
    }

    public DiceRoller DiceRoller
    {
        get { return Object.FindObjectOfType<DiceRoller>(); }
    }

    public WheelOfFortune Wheel
    {
        get { return Object.FindObjectOfType<WheelOfFortune>(); }
    }

    public Pendulum Pendulum
    {
        get { return Object.FindObjectOfType<Pendulum>(); }
    }

    /// <summary>
    /// The player takes a_selectable with the keys, as a player does: a_keys (navigation keys,
    /// through InControl) move the hover onto it (the first shows the hover on its group's
    /// default, when nothing is hovered), and Return, which the interface camera sends to the
    /// hovered object, takes it.
    /// </summary>
    public static void Choose(UISelectable a_selectable, params InControl.Key[] a_keys)
    {
        foreach (InControl.Key key in a_keys)
        {
            CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(key, p));
        }
        Xunit.Assert.Same(a_selectable, UISelectionManager.GetSelection(SelectionCategory.Main).HoveredObject);
        CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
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
    /// A fresh engine on a machine whose profile file holds the run, its player in good health,
    /// fed and with three dice, on the entry.
    /// </summary>
    public static void Fresh()
    {
        ProfileData profile = new ProfileData();
        profile.ChallengeData.Add(new ChallengeData { Id = "crypt", TimesAttempted = 1 });
        SaveData run = new SaveData
        {
            ChallengeCardData = new CardData { Id = "crypt" },
            ChallengeSaveData = new ChallengeSaveData
            {
                ChallengeSet = "ChallengeSet_Game",
                DungeonData = new DungeonData(),
                AdventuresTrackingData = new AdventuresTrackingData(),
                ShopData = new ShopData(),
            },
            MapData = new MapData { CurrentSlotIndex = 1 },
        };
        MapLayoutData level = Layout();
        level.SlotData[0].CardData.Add(new EncounterCardData { Id = "room" });
        level.SlotData[2].CardData.Add(new EncounterCardData { Id = "entrance" });
        run.ChallengeSaveData.DungeonData.DungeonLevelData.Add(new DungeonLevelData { MapLayoutData = level });
        run.PlayerData.MaxHealth = 50f;
        run.PlayerData.Health = 50f;
        run.PlayerData.Food = 5;
        run.PlayerData.DiceCount = 3;
        profile.SaveData = run;
        CardTableScene.Fresh(CardTableScene.Collection(profile));
    }

    /// <summary>
    /// The dungeon's one layout: the room (1, 0), the entry (1, 1) and the side room (2, 1).
    /// </summary>
    private static MapLayoutData Layout()
    {
        return new MapLayoutData
        {
            GridWidth = 3,
            GridHeight = 2,
            SlotData = new[]
            {
                new MapSlotData { X = 1, Y = 0, AllowedCategories = MapLayoutSlot.Category.Encounter },
                new MapSlotData { X = 1, Y = 1, AllowedCategories = MapLayoutSlot.Category.Unmarked },
                new MapSlotData { X = 2, Y = 1, AllowedCategories = MapLayoutSlot.Category.Encounter },
            },
            EntrySlotIndex = 1,
        };
    }

    /// <summary>
    /// The run's content, in the bundles: the encounter of a_tree (in the "encounters" bundle;
    /// a_blackboard gives its blackboard's variables) on the room's card, the entrance, the
    /// dungeon (the wheel's speeds the same at every difficulty), the challenge and its set, and
    /// the pendulum's swing.
    /// </summary>
    public static RunScene Build(EncounterTree a_tree, System.Action<Blackboard> a_blackboard = null)
    {
        RunScene scene = new RunScene();
        GameObject encounterPrefab = SceneLoader.Prefab("Room");
        Encounter encounter = SceneLoader.Add<Encounter>(encounterPrefab);
        SceneLoader.Set(encounter, "m_id", "room");
        Blackboard blackboard = SceneLoader.Add<Blackboard>(encounterPrefab);
        if (a_blackboard != null)
        {
            a_blackboard(blackboard);
        }
        encounter.graph = a_tree;
        CardTableScene.Bundle("encounters", "Room", encounterPrefab);
        CardTableScene.EncounterCardPrefab("room", c => SceneLoader.Set(c, "m_encounter", "encounters:Room"));

        WheelSpinDifficulty wheelSpin = CardTableScene.Content("wheelspindifficulties", AdventureScene.Prefab<WheelSpinDifficulty>("WheelSpin", w =>
        {
            SceneLoader.Set(w, "m_id", "WheelSpin");
            SceneLoader.Set(w, "m_assetGuid", "WheelSpin-guid");
            SceneLoader.Set(w, "m_turnDuration", 1f);
            SceneLoader.Set(w, "m_outDuration", 1f);
        }));
        EncounterCard entrance = CardTableScene.EncounterCardPrefab("entrance");
        Dungeon dungeon = CardTableScene.DungeonPrefab("crypt", entrance, Layout(), d =>
        {
            foreach (string field in new[] { "m_easyWheelSpinLink", "m_mediumWheelSpinLink", "m_hardWheelSpinLink", "m_veryHardWheelSpinLink", "m_superHardWheelSpinLink" })
            {
                WheelSpinDifficultyLink link = new WheelSpinDifficultyLink();
                link.Set(wheelSpin);
                SceneLoader.Set(d, field, link);
            }
        });
        CardSet fallback = AdventureScene.Prefab<CardSet>("Fallback", f => SceneLoader.Set(f, "m_cardLinks", new List<CardLink> { new CardLink(entrance) }));
        scene.ChallengeCard = CardTableScene.ChallengeCardPrefab("crypt", false, dungeon, fallback);
        CardTableScene.ChallengeSet(scene.ChallengeCard);

        CardTableScene.Content("pendulumswingdifficulties", AdventureScene.Prefab<PendulumSwingDifficulty>("PendulumSwing", p =>
        {
            SceneLoader.Set(p, "m_id", CardTableScene.PendulumDifficulty);
            SceneLoader.Set(p, "m_assetGuid", CardTableScene.PendulumDifficulty + "-guid");
            SceneLoader.Set(p, "m_time", 1f);
        }));
        return scene;
    }

    /// <summary>
    /// Boots the game and takes the run up with Continue: GameState_Profile, GameState_Start and
    /// the map, dealt up to the player's first choice of a slot.
    /// </summary>
    public void Start()
    {
        CardTableScene.Boot();
        CardTableScene.Choose("Continue");
        CardTableScene.RunUntil(CardTableScene.OnTheMap, 30f);
        EngineLoop.RunFrames(120);
    }

    /// <summary>
    /// The player chooses the encounter's room (the first key shows the hover on the map's default
    /// slot, the side room; Up moves it to the room) and the counter goes there.
    /// </summary>
    public void ChooseRoom()
    {
        Choose(Room.Selectable, InControl.Key.D, InControl.Key.W);
    }

    /// <summary>
    /// The player chooses the encounter's room and the counter goes there.
    /// </summary>
    public void EnterRoom()
    {
        ChooseRoom();
        EngineLoop.RunFrames(300);
    }
}
