using System.Collections.Generic;
using Fentera.Data;
using UnityEngine;
using Xunit;

public class PlayerCounterTests
{
    internal static Player MakePlayer(int a_food, System.Action<GameObject> a_addParts = null)
    {
        GameObject go = new GameObject("player");
        go.SetActive(false);
        go.AddComponent<PlayerHealthStat>();
        go.AddComponent<PlayerMaxHealthStat>();
        go.AddComponent<PlayerGoldStat>();
        go.AddComponent<PlayerFoodStat>();
        go.AddComponent<PlayerFameStat>();
        go.AddComponent<PlayerPointsStat>();
        go.AddComponent<PlayerPoisonStat>();
        go.AddComponent<PlayerPoisonCounterStat>();
        go.AddComponent<PlayerDefenceArmourStat>();
        go.AddComponent<PlayerDefenceHelmStat>();
        go.AddComponent<PlayerDefenceShieldStat>();
        go.AddComponent<PlayerDefenceRingsStat>();
        go.AddComponent<PlayerDefenceTotalStat>();
        if (a_addParts != null)
        {
            a_addParts(go);
        }
        Player player = go.AddComponent<Player>();
        go.SetActive(true);
        player.Food.Init(a_food);
        return player;
    }

    /// <summary>The map with a layout of slots at the grid cells given, a unit apart on the table.</summary>
    private static Map MakeMap(Vector2[] a_cells, out MapLayoutSlot[] a_slots)
    {
        GameObject mapObject = new GameObject("map");
        mapObject.SetActive(false);
        mapObject.AddComponent<UISelectableGroup>();
        Map map = mapObject.AddComponent<Map>();
        TestEngine.Set(map, "m_pathfinder", new SimplePathFinder());
        mapObject.SetActive(true);

        GameObject layout = new GameObject("layout");
        a_slots = new MapLayoutSlot[a_cells.Length];
        for (int i = 0; i < a_cells.Length; i++)
        {
            GameObject slotObject = new GameObject("slot " + a_cells[i]);
            slotObject.transform.SetParent(layout.transform, false);
            slotObject.transform.position = new Vector3(a_cells[i].x, 0f, -a_cells[i].y);
            slotObject.AddComponent<SimplePathNode>();
            a_slots[i] = slotObject.AddComponent<MapLayoutSlot>();
            a_slots[i].Init((int)a_cells[i].x, (int)a_cells[i].y, MapLayoutSlot.Category.Encounter, null);
        }
        map.PathFinder.FindNodes(layout.transform);
        return map;
    }

    [Fact]
    public void TravelWalksTheShortestOpenPathSlotBySlotUsingFoodForEachStep()
    {
        TestEngine.Fresh();
        Player player = MakePlayer(10);
        MapLayoutSlot[] slots;
        MakeMap(new[]
        {
            new Vector2(0, 0), new Vector2(1, 0), new Vector2(2, 0),
            new Vector2(0, 1), new Vector2(1, 1), new Vector2(2, 1),
        }, out slots);
        // The slot between the start and the goal is off the layout: the walk goes round it.
        slots[1].gameObject.SetActive(false);

        PlayerCounter counter = new GameObject("counter").AddComponent<PlayerCounter>();
        counter.transform.position = slots[0].transform.position;
        counter.Load(new MapData(), slots[0], null);

        List<MapLayoutSlot> visited = new List<MapLayoutSlot> { counter.CurrentSlot };
        bool arrived = false;
        System.Action done = () => arrived = true;
        System.Action heard = null;
        counter.OnMoveComplete += a_callback => { heard = a_callback; a_callback(); };
        counter.TravelTo(slots[2], true, done);
        for (int frame = 0; frame < 300 && !arrived; frame++)
        {
            EngineLoop.RunFrame();
            if (visited[visited.Count - 1] != counter.CurrentSlot)
            {
                visited.Add(counter.CurrentSlot);
            }
        }

        Assert.True(arrived);
        Assert.Equal(new[] { slots[0], slots[3], slots[4], slots[5], slots[2] }, visited);
        Assert.Same(done, heard);
        Assert.Equal(slots[2].transform.position, counter.transform.position);
        Assert.Equal(6, player.Food.Get());
        Assert.Equal(4, counter.LevelMoveCounter);
        Assert.Equal(4, counter.DungeonMoveCounter);
        // The last step went up the table: the counter faces that way (with its right side).
        Assert.True((counter.transform.right - Vector3.forward).magnitude < 0.001f, "right " + counter.transform.right);
    }
}
