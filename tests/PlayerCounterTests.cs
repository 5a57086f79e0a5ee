using System.Collections.Generic;
using Fentera.Data;
using UnityEngine;
using Xunit;

public class PlayerCounterTests
{
    internal static Player MakePlayer(int a_food, System.Action<GameObject> a_addParts = null)
    {
        // The object stays inactive while the stats and any extra parts are added. None of them
        // wakes until Player is on it too and the object is activated.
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

    [Fact]
    public void TravelWalksTheShortestPathSlotBySlotUsingFoodForEachStep()
    {
        CardFixture.Setup();
        Player player = MakePlayer(10);
        Map map = AdventureScene.Map();
        // A 3 x 2 layout with no slot on (1, 0), between the entry and the goal: the walk goes round.
        MapLayoutData data = new MapLayoutData { GridWidth = 3, GridHeight = 2, EntrySlotIndex = 0 };
        data.SlotData = new[]
        {
            new MapSlotData { X = 0, Y = 0 }, new MapSlotData { X = 2, Y = 0 },
            new MapSlotData { X = 0, Y = 1 }, new MapSlotData { X = 1, Y = 1 }, new MapSlotData { X = 2, Y = 1 },
        };
        map.CreateLayout(null, data, false);
        MapLayout layout = map.MapLayout;
        PlayerCounter counter = map.PlayerCounter;
        map.StartCoroutine(map.MovePlayerToStart(false));
        // The move to the entry is a coroutine and needs frames to finish.
        EngineLoop.RunFrames(60);
        Assert.Same(layout.Entry, counter.CurrentSlot);

        List<MapLayoutSlot> visited = new List<MapLayoutSlot> { counter.CurrentSlot };
        bool arrived = false;
        counter.TravelTo(layout.GetSlot(2, 0), true, () => arrived = true);
        // The 300-frame cap makes a stalled walk fail on arrived instead of looping forever.
        for (int frame = 0; frame < 300 && !arrived; frame++)
        {
            EngineLoop.RunFrame();
            // A slot is recorded once, on the frame the counter's current slot changes.
            if (visited[visited.Count - 1] != counter.CurrentSlot)
            {
                visited.Add(counter.CurrentSlot);
            }
        }

        Assert.True(arrived);
        Assert.Equal(new[] { layout.GetSlot(0, 0), layout.GetSlot(0, 1), layout.GetSlot(1, 1), layout.GetSlot(2, 1), layout.GetSlot(2, 0) }, visited);
        Assert.Equal(layout.GetSlot(2, 0).transform.position, counter.transform.position);
        // Four steps from 10 food leave 6, so each step costs one food.
        Assert.Equal(6, player.Food.Get());
        Assert.Equal(4, counter.LevelMoveCounter);
        Assert.Equal(4, counter.DungeonMoveCounter);
        // The last step went up the table: the counter faces that way (with its right side).
        Assert.True((counter.transform.right - Vector3.forward).magnitude < 0.001f, "right " + counter.transform.right);
    }
}
