using System.Collections.Generic;
using Fentera.Data;
using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

/// <summary>
/// The map of a dungeon level as the game builds it (Map.CreateLayout from the level's layout
/// data) and plays on it: steps, visibility, saving, spices; the player's steps are taken on a
/// run's map, through the map's selection and keys.
/// </summary>
public class MapTests
{
    /// <summary>
    /// A 3 x 2 layout with no slot on (0, 1); the player enters on (1, 1).
    ///   (0,0) (1,0) (2,0)
    ///     -   (1,1) (2,1)
    /// </summary>
    static MapLayoutData LayoutData()
    {
        MapLayoutData data = new MapLayoutData();
        data.GridWidth = 3;
        data.GridHeight = 2;
        data.SlotData = new[]
        {
            new MapSlotData { X = 0, Y = 0, AllowedCategories = MapLayoutSlot.Category.Encounter },
            new MapSlotData { X = 1, Y = 0, AllowedCategories = MapLayoutSlot.Category.Encounter | MapLayoutSlot.Category.Transition },
            new MapSlotData { X = 2, Y = 0, AllowedCategories = MapLayoutSlot.Category.Encounter },
            new MapSlotData { X = 1, Y = 1, AllowedCategories = MapLayoutSlot.Category.Unmarked },
            new MapSlotData { X = 2, Y = 1, AllowedCategories = MapLayoutSlot.Category.Quest },
        };
        data.EntrySlotIndex = 3;
        return data;
    }

    [Fact]
    public void LayoutDataBuildsSlotsOnTheirCellsWithTheEntrysNeighboursLinked()
    {
        CardFixture.Setup();
        Map map = AdventureScene.Map();
        MapLayoutData data = LayoutData();

        map.CreateLayout(null, data, false);

        MapLayout layout = map.MapLayout;
        Assert.Equal(5, layout.Slots.Count);
        for (int i = 0; i < data.SlotData.Length; i++)
        {
            MapLayoutSlot slot = layout.GetSlot(data.SlotData[i].X, data.SlotData[i].Y);
            Assert.Same(slot, MapLayout.GetSlot(layout, i));
            Assert.Equal(data.SlotData[i].AllowedCategories, slot.AllowedCategories);
            Assert.Same(data.SlotData[i], slot.PrefillData);
            Assert.Equal(slot.GridPosition, slot.SimplePathNode.GridPosition);
        }
        Assert.Null(layout.GetSlot(0, 1));

        MapLayoutSlot entry = layout.GetSlot(1, 1);
        Assert.Same(entry, layout.Entry);
        Assert.Same(entry, map.LastSelectedSlot);

        // Grid x runs right, grid y runs toward the player (down the table).
        Assert.True(layout.GetSlot(0, 0).transform.position.x < layout.GetSlot(1, 0).transform.position.x);
        Assert.True(layout.GetSlot(1, 0).transform.position.z > entry.transform.position.z);
        Assert.Equal(layout.GetSlot(1, 0).transform.position.x, entry.transform.position.x, 4);

        Assert.Same(layout.GetSlot(1, 0).Selectable, entry.Selectable.selectOnUp);
        Assert.Same(layout.GetSlot(2, 1).Selectable, entry.Selectable.selectOnRight);
        Assert.Null(entry.Selectable.selectOnLeft);
        Assert.Null(entry.Selectable.selectOnDown);
    }

    [Fact]
    public void PlayerCanStepOnlyToANeighbouringSlotWithCards()
    {
        CardFixture.Setup();
        FortuneCard fortune = AdventureScene.CardPrefab<FortuneCard>("fortune");
        Map map = AdventureScene.Map();
        map.CreateLayout(null, LayoutData(), false);
        MapLayout layout = map.MapLayout;

        Card.Create(fortune, layout.GetSlot(1, 0), true);
        Card.Create(fortune, layout.GetSlot(2, 0), true);
        Card.Create(fortune, layout.GetSlot(0, 0), true);

        Assert.True(layout.GetSlot(1, 0).CanMoveTo);
        Assert.False(layout.GetSlot(2, 1).CanMoveTo);
        Assert.False(layout.GetSlot(2, 0).CanMoveTo);
        Assert.False(layout.Entry.CanMoveTo);
    }

    /// <summary>
    /// A run on the card table (RunScene), dealt up to the player's first step: the player on the
    /// entry (1, 1), beside the room (1, 0), whose encounter adds gold, and the side room (2, 1).
    /// </summary>
    static RunScene Run()
    {
        EncounterTree tree = RunScene.Tree();
        SetGoldTask gold = new SetGoldTask { Operation = ParadoxNotion.OperationMethod.Add, valueB = new BBParameter<int>(5) };
        gold.m_announce = new BBParameter<bool>(false);
        RunScene.Action(tree, gold);
        RunScene run = RunScene.Build(tree);
        // The dungeon's size: its one layout is its one level.
        Dungeon dungeon = run.ChallengeCard.ChallengePrefab.DungeonPrefab;
        SceneLoader.Set(dungeon, "m_dungeonSize", SceneLoader.Add<DungeonSizeLevelIndex>(dungeon.gameObject));
        return run;
    }

    /// <summary>
    /// The player moves the map's selection with a_keys to a_slot (the first key shows it on the
    /// map's default slot, the side room), takes it with Return, and the step (and what it meets)
    /// plays out.
    /// </summary>
    static void Step(MapLayoutSlot a_slot, params InControl.Key[] a_keys)
    {
        RunScene.Choose(a_slot.Selectable, a_keys);
        EngineLoop.RunFrames(300);
    }

    /// <summary>
    /// The player's step moves what he can reach and see: from the room he steps to, the side room
    /// beside the entry is two steps away (across the entry), and a range of one hides it.
    /// </summary>
    [Fact]
    public void AfterAStepThePlayerReachesAndSeesFromTheSlotHeStandsOn()
    {
        RunScene.Fresh();
        RunScene run = Run();
        run.Start();
        MapLayout layout = run.Map.MapLayout;
        MapLayoutSlot side = layout.GetSlot(2, 1);
        Assert.True(side.CanMoveTo);

        Step(run.Room, InControl.Key.D, InControl.Key.W);
        CardTableScene.AssertNoErrors();
        Assert.Same(run.Room, run.Map.PlayerCounter.CurrentSlot);
        Assert.False(run.Room.CanMoveTo);
        Assert.False(side.CanMoveTo);
        // Two steps away, across the entry.
        SimplePath path = run.Map.FindActionablePath(run.Room.SimplePathNode, side.SimplePathNode);
        Assert.True(path.Successful);
        Assert.Equal(2, path.Distance);
        Assert.Same(layout.Entry.SimplePathNode, path.Nodes[0]);

        // The range is counted from the slot the player stands on.
        RunVisibilityTask(1);
        Assert.True(side.Hidden);
        Assert.False(layout.Entry.Hidden);
        Assert.False(run.Room.Hidden);
        CardTableScene.AssertNoErrors();
    }

    /// <summary>
    /// A dungeon whose levels are fitted to its encounter cards, its layout set holding beside a
    /// layout of four free rooms a hall whose one room past the entry comes with its card: the
    /// hall has no room for the dungeon's cards, so the four cards make one level of four rooms.
    /// </summary>
    [Fact]
    public void FittedDungeonLaysItsCardsOutOnLayoutsWithFreeRoomsOnly()
    {
        RunScene.Fresh();
        RunScene run = RunScene.Build(RunScene.Tree());
        MapLayoutData rooms = LayoutData();
        MapLayoutData hall = new MapLayoutData { GridWidth = 1, GridHeight = 2, EntrySlotIndex = 1 };
        hall.SlotData = new[]
        {
            new MapSlotData { X = 0, Y = 0, AllowedCategories = MapLayoutSlot.Category.Encounter },
            new MapSlotData { X = 0, Y = 1, AllowedCategories = MapLayoutSlot.Category.Unmarked },
        };
        hall.SlotData[0].CardData.Add(new EncounterCardData { Id = "room" });
        MapLayoutSet layouts = CardTableScene.Content("maplayoutsets", AdventureScene.Prefab<MapLayoutSet>("Layouts fit", l =>
        {
            SceneLoader.Set(l, "m_id", "Layouts fit");
            foreach (MapLayoutData data in new[] { rooms, hall })
            {
                string id = "Layout of " + data.SlotData.Length;
                MapLayoutSet.Entry entry = new MapLayoutSet.Entry();
                entry.Definition = CardTableScene.Content("maplayoutdefinitions", AdventureScene.Prefab<MapLayoutDefinition>(id, d =>
                {
                    SceneLoader.Set(d, "m_id", id);
                    SceneLoader.Set(d, "m_data", data);
                }));
                l.Entries.Add(entry);
            }
        }));
        Dungeon dungeon = run.ChallengeCard.ChallengePrefab.DungeonPrefab;
        SceneLoader.Set(dungeon, "m_mapLayoutSetLinks", new List<MapLayoutSetLink> { new MapLayoutSetLink(layouts) });
        SceneLoader.Set(dungeon, "m_encounterCardCount", 4);
        SceneLoader.Set(dungeon, "m_dungeonSize", SceneLoader.Add<DungeonSizeFit>(dungeon.gameObject));

        run.Start();

        Dungeon running = Challenge.Instance.Dungeon;
        Assert.Same(rooms, running.Size.GetMapLayoutData(running));
        Assert.Null(running.Size.GetMapLayoutData(running));
    }

    static MapLayoutMapWall Wall(MapLayout a_layout, MapWall.Direction a_direction, int a_index)
    {
        foreach (MapLayoutMapWall wall in a_layout.GetComponentsInChildren<MapLayoutMapWall>(true))
        {
            if (wall.Direction == a_direction && wall.Index == a_index)
            {
                return wall;
            }
        }
        return null;
    }

    static void RunVisibilityTask(int a_range)
    {
        Blackboard blackboard = AdventureScene.Create<Blackboard>("board");
        blackboard.SetValue("range", a_range);
        MapVisibilityTask task = new MapVisibilityTask();
        task.m_range = new BBParameter<int> { name = "range" };
        bool? ended = null;
        task.ExecuteAction(Agent.Null, blackboard, null, success => ended = success);
        EngineLoop.RunFrames(60);
        Assert.True(ended);
    }

    [Fact]
    public void VisibilityRangeHidesSlotsTheirCardsAndLoneWallsFurtherThanItsStepsFromThePlayer()
    {
        CardFixture.Setup();
        FortuneCard fortune = AdventureScene.CardPrefab<FortuneCard>("fortune");
        Map map = AdventureScene.Map();
        map.CreateLayout(null, LayoutData(), false);
        MapLayout layout = map.MapLayout;
        Card near = Card.Create(fortune, layout.GetSlot(1, 0), true);
        Card far = Card.Create(fortune, layout.GetSlot(0, 0), true);
        Spice spice = Spice.Create(AdventureScene.SpicePrefab("shrine", Spice.ActivationTriggerType.PostMove, false, false), layout.GetSlot(2, 0));
        List<bool> farChanges = new List<bool>();
        layout.GetSlot(0, 0).OnSlotVisibilityChangeEvent += farChanges.Add;
        // Under (0, 0) lies no slot; between (1, 0) and (2, 0) stands a wall place of two slots.
        MapLayoutMapWall loneWall = Wall(layout, MapWall.Direction.Horizontal, 0);
        MapLayoutMapWall sharedWall = Wall(layout, MapWall.Direction.Vertical, 1);
        Assert.True(loneWall.Visible);

        RunVisibilityTask(1);

        Assert.True(layout.GetSlot(0, 0).Hidden);
        Assert.True(layout.GetSlot(2, 0).Hidden);
        Assert.False(layout.GetSlot(1, 0).Hidden);
        Assert.False(layout.GetSlot(2, 1).Hidden);
        Assert.Null(far.CardTemplate);
        Assert.NotNull(near.CardTemplate);
        Assert.Equal(new List<bool> { false }, farChanges);
        Assert.False(loneWall.Visible);
        Assert.False(loneWall.gameObject.activeSelf);
        Assert.True(sharedWall.Visible);
        Assert.Equal(1, spice.Save().HideCounter);

        // A wider range shows them again.
        RunVisibilityTask(2);

        Assert.False(layout.GetSlot(0, 0).Hidden);
        Assert.False(layout.GetSlot(2, 0).Hidden);
        Assert.NotNull(far.CardTemplate);
        Assert.Equal(new List<bool> { false, true }, farChanges);
        Assert.True(loneWall.Visible);
        Assert.True(layout.Entry.Hidden == false);
        Assert.Equal(0, spice.Save().HideCounter);
    }

    [Fact]
    public void SavedLayoutLoadsBackWithItsCardsVisibilityAndExit()
    {
        CardFixture.Setup();
        FortuneCard fortune = AdventureScene.CardPrefab<FortuneCard>("fortune");
        EquipmentCard sword = AdventureScene.CardPrefab<EquipmentCard>("sword");
        CardFixture.Decks("m_mapDeck", AdventureScene.Container("MapDeck"));
        Map map = AdventureScene.Map();
        MapLayoutData data = LayoutData();
        data.HorizontalWallData = new[] { new MapWallData(), new MapWallData(), new MapWallData { Visible = true, WallModel = "ruin" } };
        map.CreateLayout(null, data, false);
        MapLayout layout = map.MapLayout;
        Card.Create(fortune, layout.GetSlot(2, 0), true);
        Card.Create(sword, layout.GetSlot(2, 0), true);
        layout.ExitSlot = layout.GetSlot(2, 0);
        RunVisibilityTask(1);

        MapLayoutData saved = layout.Save();
        MapData mapData = map.Save();
        Object.Destroy(layout.gameObject);
        EngineLoop.RunFrames(1);
        map.CreateLayout(mapData, saved, true);
        EngineLoop.RunFrames(1);

        MapLayout loaded = map.MapLayout;
        Assert.NotSame(layout, loaded);
        Assert.Equal(5, loaded.Slots.Count);
        Assert.Same(loaded.GetSlot(1, 1), loaded.Entry);
        MapLayoutSlot exit = loaded.GetSlot(2, 0);
        Assert.Same(exit, loaded.ExitSlot);
        Assert.Null(exit.PrefillData);
        Assert.Equal(MapLayoutSlot.Category.Encounter, exit.AllowedCategories);
        Assert.Equal(new[] { "fortune", "sword" }, exit.Cards.ConvertAll(c => c.CardData.Id).ToArray());
        Assert.True(exit.Hidden);
        Assert.Null(exit.Cards[0].CardTemplate);
        Assert.False(loaded.GetSlot(1, 0).Hidden);
        Assert.Equal("ruin", Wall(loaded, MapWall.Direction.Horizontal, 2).SaveMapWallData().WallModel);
    }

    /// <summary>
    /// The spices met on a step: those of the slot stepped to apply in turn before the move, and
    /// one that stops the player keeps him where he was (and, repeatable, stops him again); those
    /// met after the move apply when the player arrives. An applied spice that doesn't repeat is
    /// gone.
    /// </summary>
    [Fact]
    public void SlotAppliesItsSpicesOfTheTriggerInTurnAndAStoppingSpiceHaltsThePlayer()
    {
        RunScene.Fresh();
        RunScene run = Run();
        run.Start();
        MapLayout layout = run.Map.MapLayout;
        MapLayoutSlot side = layout.GetSlot(2, 1);
        Spice trap = Spice.Create(AdventureScene.SpicePrefab("trap", Spice.ActivationTriggerType.PreMove, false, false), side);
        Spice thorns = Spice.Create(AdventureScene.SpicePrefab("thorns", Spice.ActivationTriggerType.PreMove, true, true), side);
        Spice shrine = Spice.Create(AdventureScene.SpicePrefab("shrine", Spice.ActivationTriggerType.PostMove, false, false), run.Room);
        Assert.True(side.SpiceBlocked);

        Step(side, InControl.Key.D);
        CardTableScene.AssertNoErrors();
        Assert.Same(layout.Entry, run.Map.PlayerCounter.CurrentSlot);
        Assert.True(trap == null);
        Assert.Equal(new List<Spice> { thorns }, side.Spices);

        Step(side, InControl.Key.D);
        Assert.Same(layout.Entry, run.Map.PlayerCounter.CurrentSlot);
        Assert.Equal(new List<Spice> { thorns }, side.Spices);

        Step(run.Room, InControl.Key.D, InControl.Key.W);
        CardTableScene.AssertNoErrors();
        Assert.Same(run.Room, run.Map.PlayerCounter.CurrentSlot);
        Assert.True(shrine == null);
        Assert.Empty(run.Room.Spices);
    }

    /// <summary>
    /// An encounter moves a spice and, while it slides, turns it: the turn comes after the slide,
    /// and the spice still arrives, so the move ends.
    /// </summary>
    [Fact]
    public void SpiceTurnedWhileItMovesStillArrivesAndEndsTheMove()
    {
        CardFixture.Setup();
        Map map = AdventureScene.Map();
        map.CreateLayout(null, LayoutData(), false);
        MapLayout layout = map.MapLayout;
        Spice prefab = AdventureScene.SpicePrefab("golem", Spice.ActivationTriggerType.PostMove, false, false);
        Spice spice = Spice.Create(prefab, layout.GetSlot(1, 0));
        EngineLoop.RunFrames(1);

        MoveSpiceTask move = new MoveSpiceTask();
        move.m_spicePrefab = new SpiceLink(prefab);
        move.m_direction = new BBParameter<Vector2>(new Vector2(1, 0));
        move.m_position = new BBParameter<Vector2>();
        bool? moved = null;
        move.ExecuteAction(Agent.Null, null, null, success => moved = success);
        RotateSpiceTask rotate = new RotateSpiceTask();
        rotate.m_rotation = new BBParameter<Spice.Direction>(Spice.Direction.Right);
        Assert.Equal(NodeCanvas.Status.Success, rotate.ExecuteAction(Agent.Make(spice.This), null, null));
        EngineLoop.RunFrames(60);

        Assert.True(moved);
        Assert.Same(layout.GetSlot(2, 0), spice.Slot);
        Assert.Null(spice.MoveTarget);
        Assert.Equal(Spice.Direction.Right, Spice.GetDirection(spice.transform.localRotation));
    }

    [Fact]
    public void AWallBetweenTwoSlotsBarsTheStepUntilItIsRemoved()
    {
        CardFixture.Setup();
        FortuneCard fortune = AdventureScene.CardPrefab<FortuneCard>("fortune");
        MapWall wallPrefab = AdventureScene.Prefab<MapWall>("ruin", w => TestEngine.Set(w, "m_id", "ruin"));
        AssetManager.Instance.MapWalls.Add(wallPrefab);
        Map map = AdventureScene.Map();
        map.CreateLayout(null, LayoutData(), false);
        MapLayout layout = map.MapLayout;
        MapLayoutSlot ahead = layout.GetSlot(1, 0);
        Card.Create(fortune, ahead, true);
        Assert.True(ahead.CanMoveTo);

        // The wall place between (1, 0) and the entry (1, 1).
        Blackboard blackboard = AdventureScene.Create<Blackboard>("board");
        blackboard.SetValue("place", Wall(layout, MapWall.Direction.Horizontal, 1));
        blackboard.SetValue("type", new MapWallLink(wallPrefab));
        AddMapWallTask add = new AddMapWallTask();
        add.m_mapWallLocation = new BBParameter<MapLayoutMapWall> { name = "place" };
        add.m_mapWallType = new BBParameter<MapWallLink> { name = "type" };
        Assert.Equal(NodeCanvas.Status.Success, add.ExecuteAction(Agent.Null, blackboard, null));
        EngineLoop.RunFrames(2);

        Assert.True(layout.HasWalls());
        Assert.False(ahead.CanMoveTo);
        SimplePath around = map.FindActionablePath(layout.Entry.SimplePathNode, ahead.SimplePathNode);
        Assert.Equal(3, around.Distance);

        RemoveMapWallTask remove = new RemoveMapWallTask();
        remove.m_mapWallLocation = new BBParameter<MapLayoutMapWall> { name = "place" };
        Assert.Equal(NodeCanvas.Status.Success, remove.ExecuteAction(Agent.Null, blackboard, null));
        EngineLoop.RunFrames(2);
        Assert.False(layout.HasWalls());
        Assert.True(ahead.CanMoveTo);
    }

    [Fact]
    public void SlotAddedToALoadedLayoutJoinsItsPathsAndWalls()
    {
        CardFixture.Setup();
        FortuneCard fortune = AdventureScene.CardPrefab<FortuneCard>("fortune");
        Map map = AdventureScene.Map();
        map.CreateLayout(null, LayoutData(), false);
        MapLayout layout = map.MapLayout;
        MapLayoutMapWall wallAbove = Wall(layout, MapWall.Direction.Horizontal, 0);

        // As FillEmptyMapTask and QuestTask add a slot on an empty cell.
        MapSlotData data = new MapSlotData { AllowedCategories = MapLayoutSlot.Category.Encounter };
        MapLayoutSlot added = layout.CreateSlot(0, 1, data);
        Assert.Same(added, layout.GetSlot(0, 1));
        Assert.Same(data, added.PrefillData);
        Assert.Equal(layout.GetSlot(0, 0).transform.position.x, added.transform.position.x, 4);
        Assert.Equal(layout.Entry.transform.position.z, added.transform.position.z, 4);
        Card.Create(fortune, added, true);
        Assert.True(added.CanMoveTo);

        // (0, 0) is out of range, but the wall above the new slot stays in sight with it.
        RunVisibilityTask(1);
        Assert.True(layout.GetSlot(0, 0).Hidden);
        Assert.False(added.Hidden);
        Assert.True(wallAbove.Visible);
    }
}
