/*
 * A dungeon size with a fixed number of levels. Each level uses a layout drawn at random from all
 * entries of the dungeon's local sets, with no filter on slot count and no check for repeats.
 */
using System.Linq;
using UnityEngine;

public class DungeonSizeLimited : DungeonSize
{
    [SerializeField] private int m_numLevels = 1;

    public override bool IsOnLastLevel(Dungeon a_dungeon, int a_mapSlotRunningTotal)
    {
        // Exact equality: with m_numLevels 3 the last level is index 2, and an index past 2 is
        // never reported as last.
        return a_dungeon.LevelIndex == m_numLevels - 1;
    }

    public override void GetAnecdoteLocation(Dungeon a_dungeon, out int a_dungeonIndex, out int a_levelIndex)
    {
        MapLayoutSet firstSet = a_dungeon.LocalMapLayoutSets.First();

        // Only the first set is used here, while GetMapLayoutData draws from all sets. Example: 4
        // entries gives dungeon index 2.
        a_dungeonIndex = Mathf.FloorToInt(firstSet.Entries.Count * 0.5f);
        a_levelIndex = Mathf.FloorToInt(firstSet.Entries[a_dungeonIndex].Definition.Data.UnreservedSlotDataCount * 0.5f);
    }

    public override Fentera.Data.MapLayoutData GetMapLayoutData(Dungeon a_dungeon)
    {
        DeckManager deckManager = DeckManager.Instance;

        // All map layouts
        System.Collections.Generic.List<Fentera.Data.MapLayoutData> possibleMaps = new System.Collections.Generic.List<Fentera.Data.MapLayoutData>();

        foreach (MapLayoutSet mapLayoutSet in a_dungeon.LocalMapLayoutSets)
        {
            foreach (MapLayoutSet.Entry entry in mapLayoutSet.Entries)
            {
                Fentera.Data.MapLayoutData mld = entry.Definition.Data;
                possibleMaps.Add(mld);
            }
        }

        // Random.Range with int arguments excludes the upper bound, so every index is valid; if
        // there are no entries, the list is empty and this throws.
        int index = Random.Range(0, possibleMaps.Count);
        return possibleMaps[index];
    }
}
