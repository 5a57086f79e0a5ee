/*
 * A dungeon size that never reports a last level and chooses each map layout in priority order.
 * Layouts queued through QueueMapLayoutData come first, in first-in-first-out order. Next, when
 * m_loopEndless is set, it takes the next entry of a cycle over every entry of the dungeon's local
 * sets. Otherwise it picks a random layout with at least one unreserved slot. Save and Load carry
 * the pending queue and the loop position through DungeonSizeEndlessData, wrapping each layout in
 * a new MapLayoutData.
 */
using Fentera.Data;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DungeonSizeEndless : DungeonSize
{
    [SerializeField] private bool m_loopEndless = false;
    /// <summary>
    /// Position in the flattened sequence of all entries across the local sets, in set order; it
    /// returns to 0 after the last entry of the last set.
    /// </summary>
    private int m_loopIndex = 0;
    private Queue<MapLayoutData> m_mapLayoutDataQueue = new Queue<MapLayoutData>();

    public override bool IsOnLastLevel(Dungeon a_dungeon, int a_mapSlotRunningTotal)
    {
        // Endless never ends
        return false;
    }

    /// <summary>
    /// Appends the saved layouts to the current queue rather than replacing it. Data of any other
    /// type leaves both queue and loop index unchanged.
    /// </summary>
    public override void Load(DungeonSizeData a_dungeonSizeData)
    {
        base.Load(a_dungeonSizeData);

        DungeonSizeEndlessData savedData = a_dungeonSizeData as DungeonSizeEndlessData;
        if (savedData != null)
        {
            for (int i = 0; i < savedData.MapLayoutDataQueue.Count; i++)
            {
                MapLayoutData mapLayoutData = new MapLayoutData(savedData.MapLayoutDataQueue[i]);
                m_mapLayoutDataQueue.Enqueue(mapLayoutData);
            }

            m_loopIndex = savedData.LoopIndex;
        }
    }

    public override DungeonSizeData Save()
    {
        DungeonSizeEndlessData savedData = new DungeonSizeEndlessData();
        List<MapLayoutData> allMapLayoutData = m_mapLayoutDataQueue.ToList();
        for (int i = 0; i < allMapLayoutData.Count; i++)
        {
            MapLayoutData mapLayoutData = new MapLayoutData(allMapLayoutData[i]);
            savedData.MapLayoutDataQueue.Add(mapLayoutData);
        }

        savedData.LoopIndex = m_loopIndex;

        return savedData;
    }

    public override MapLayoutData GetMapLayoutData(Dungeon a_dungeon)
    {
        // Use the queue first if it has layouts in it
        if (m_mapLayoutDataQueue.Count > 0)
            return m_mapLayoutDataQueue.Dequeue();

        // A single snapshot is taken here so that both the loop path and the random path index the
        // same list.
        List<MapLayoutSet> mapLayoutSets = a_dungeon.LocalMapLayoutSets.ToList();

        if (m_loopEndless)
        {
            // Get the next that's not bigger than the number of map layouts in all the sets
            int entriesWalked = 0;
            for (int i = 0; i < mapLayoutSets.Count; i++)
            {
                MapLayoutSet mapLayoutSet = mapLayoutSets[i];
                // Example: with sets of 3 and 2 entries and m_loopIndex 4, set 0 gives index 4,
                // which is not below 3, so entriesWalked becomes 3. Set 1 then gives index 1, the
                // last entry of the last set, so m_loopIndex wraps to 0 and that entry is
                // returned.
                int index = m_loopIndex - entriesWalked;
                if (index < mapLayoutSet.Entries.Count)
                {
                    // The next index is lower than the local set size
                    if (i == mapLayoutSets.Count - 1 && index == mapLayoutSet.Entries.Count - 1)
                        m_loopIndex = 0;
                    else
                        ++m_loopIndex;

                    return mapLayoutSet.Entries[index].Definition.Data;
                }
                entriesWalked += mapLayoutSet.Entries.Count;
            }
        }

        // Endless uses a random entry with no layout having more than the amount of challenge cards as its reserved slots
        List<MapLayoutData> possibleMaps = new List<MapLayoutData>();

        for (int i = 0; i < mapLayoutSets.Count; i++)
        {
            MapLayoutSet mapLayoutSet = mapLayoutSets[i];
            foreach (MapLayoutSet.Entry entry in mapLayoutSet.Entries)
            {
                // Can't do any with no map slots
                if (entry.Definition.Data.UnreservedSlotDataCount > 0)
                    possibleMaps.Add(entry.Definition.Data);
            }
        }

        // If no entry has unreserved slots, possibleMaps is empty and this index throws.
        return possibleMaps[Random.Range(0, possibleMaps.Count)];
    }

    public override void GetAnecdoteLocation(Dungeon a_dungeon, out int a_dungeonIndex, out int a_levelIndex)
    {
        int encounterCardCount = Challenge.Instance.DecksCardCount + a_dungeon.EncounterCardCount;
        a_dungeonIndex = 1;
        // Example: 10 deck cards plus 5 dungeon encounter cards gives 15, so the level index is
        // floor(7.5) = 7; the dungeon index is always 1.
        a_levelIndex = Mathf.FloorToInt(encounterCardCount * 0.5f);
    }

    /// <summary>
    /// The same reference is later returned by GetMapLayoutData; only Save and Load create new
    /// instances.
    /// </summary>
    public void QueueMapLayoutData(MapLayoutData a_mapLayoutData)
    {
        m_mapLayoutDataQueue.Enqueue(a_mapLayoutData);
    }
}
