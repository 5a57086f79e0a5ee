using Fentera.Data;
using System.Collections.Generic;
using UnityEngine;

public abstract class DungeonSize : MonoBehaviour, IMapLayoutDataSource
{
    public virtual IEnumerable<MapLayoutSet> MapLayoutSets
    {
        get { yield break; }
    }

    /// <summary>
    /// Returns true if a_dungeon is on the last level given a_mapSlotRunningTotal.
    /// a_mapSlotRunningTotal is passed in because a_dungeon.MapSlotRunningTotal
    /// does not include the unreserverd slots of the maplayoutdata it is currently on yet .
    /// </summary>
    public abstract bool IsOnLastLevel(Dungeon a_dungeon, int a_mapSlotRunningTotal);

    public virtual DungeonSizeData Save()
    {
        return new DungeonSizeData();
    }

    public virtual void Load(DungeonSizeData a_dungeonSizeData)
    {
    }

    public virtual void Init(Dungeon a_dungeon)
    {
    }

    public abstract void GetAnecdoteLocation(Dungeon a_dungeon, out int a_dungeonIndex, out int a_levelIndex);
    public abstract MapLayoutData GetMapLayoutData(Dungeon a_dungeon);

    /// <summary>
    /// Returns the card the player should be directed to after clearing the current map.
    /// </summary>
    public EncounterCard GetTransitionCardPrefab(Dungeon a_dungeon, MapLayoutData a_mapLayoutData)
    {
        // The dungeon's running total does not count the current map yet, so its unreserved slots
        // are added here. Example: 12 slots done plus 5 on this map passes 17. The last level
        // draws from the end cards and other levels from the exit cards.
        if (IsOnLastLevel(a_dungeon, a_dungeon.MapSlotRunningTotal + a_mapLayoutData.UnreservedSlotDataCount))
            return Dungeon.GetTransitionCardPrefab(a_dungeon.DungeonEndCards, a_dungeon.LevelIndex, a_dungeon.DungeonEndSelectionMode);
        else
            return Dungeon.GetTransitionCardPrefab(a_dungeon.LevelExitCards, a_dungeon.LevelIndex, a_dungeon.LevelExitSelectionMode);
    }
}
