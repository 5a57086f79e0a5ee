/*
 * A dungeon size that uses the entries of the first local map layout set in order, one per level
 * index, and reaches its last level at that set's final entry.
 */
using System.Linq;
using UnityEngine;

public class DungeonSizeLevelIndex : DungeonSize
{
    public override bool IsOnLastLevel(Dungeon a_dungeon, int a_mapSlotRunningTotal)
    {
        MapLayoutSet firstSet = a_dungeon.LocalMapLayoutSets.First();
        return a_dungeon.LevelIndex >= firstSet.Entries.Count - 1;
    }

    public override Fentera.Data.MapLayoutData GetMapLayoutData(Dungeon a_dungeon)
    {
        MapLayoutSet firstSet = a_dungeon.LocalMapLayoutSets.First();

        int levelIndex = a_dungeon.LevelIndex;
        // Outside the first set's range, GetMapLayoutData returns null.
        if (levelIndex >= 0 && levelIndex < firstSet.Entries.Count)
            return firstSet.Entries[levelIndex].Definition.Data;

        return null;
    }

    public override void GetAnecdoteLocation(Dungeon a_dungeon, out int a_dungeonIndex, out int a_levelIndex)
    {
        MapLayoutSet firstSet = a_dungeon.LocalMapLayoutSets.First();

        // Example: with 5 entries the dungeon index is 2, and the level index is half of entry 2's
        // unreserved slot count, rounded down.
        a_dungeonIndex = Mathf.FloorToInt(firstSet.Entries.Count * 0.5f);
        a_levelIndex = Mathf.FloorToInt(firstSet.Entries[a_dungeonIndex].Definition.Data.UnreservedSlotDataCount * 0.5f);
    }
}
