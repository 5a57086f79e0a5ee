/*
 * Picks a map layout for a dungeon level. It randomly stacks layouts from the dungeon's layout
 * sets until their unreserved slots reach the encounter card total: the dungeon's own count plus
 * the encounter cards in the challenge decks. The stack is then ordered by filled slot count, and
 * the level index picks from it. IsOnLastLevel reports whether no layout fits the cards that
 * remain, and GetAnecdoteLocation returns dungeon 1 and a level index of half the card total.
 */
using Fentera.Data;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DungeonSizeTryFit : DungeonSize
{
    public override MapLayoutData GetMapLayoutData(Dungeon a_dungeon) 
    {
        List<MapLayoutData> mapLayouts = new List<MapLayoutData>(); //MapLayouts of the Dungeon+Challenge

        //Get's all the MapLayouts of Dungeon
        foreach (MapLayoutSet localMapLayouts in a_dungeon.LocalMapLayoutSets)
        {
            foreach (MapLayoutSet.Entry item in localMapLayouts.Entries)
            {
                mapLayouts.Add(item.Definition.Data);
            }
        }

        //Get's the Total Cards Count
        int dungeonEncounterCardCount = a_dungeon.EncounterCardCount;
        int totalDecksEncounterCardCount = 0;
        foreach (CardSet item in Challenge.Instance.Decks)
        {
            totalDecksEncounterCardCount += item.Cards.Count(c => c is EncounterCard);
        }
        int encounterCardCount = dungeonEncounterCardCount + totalDecksEncounterCardCount;

        int mapSlotRunningTotal = 0;
        List<MapLayoutData> matchedMapLayouts = new List<MapLayoutData>();//Temp List of Randomly matched MapLayoutSets

        //Randomly selects from MapLayouts
        while (mapSlotRunningTotal < encounterCardCount)
        {
            // Stacking continues only while some layout has fewer unreserved slots than the cards
            // still uncovered. For example, with 12 cards and 8 covered, a layout under 4 slots
            // must exist. The layout then added is drawn from the full list.
            IEnumerable<MapLayoutData> filteredMapLayouts = mapLayouts
                .Where(l => l.UnreservedSlotDataCount < encounterCardCount - mapSlotRunningTotal);

            if (filteredMapLayouts.Any())
            {
                MapLayoutData randomMapLayout = mapLayouts[Random.Range(0, mapLayouts.Count)];
                matchedMapLayouts.Add(randomMapLayout);
                mapSlotRunningTotal += randomMapLayout.UnreservedSlotDataCount;
            }
            else
            {
                break;
            }
        }
        // OrderBy is stable, so layouts with equal filled counts keep their random order.
        matchedMapLayouts = matchedMapLayouts.OrderBy(m => m.FilledSlotData.Count).ToList();

        int index = a_dungeon.LevelIndex; 
        // Returns null when the level index falls outside the stack, which includes the case where
        // nothing was stacked.
        return (index >= 0 && index < matchedMapLayouts.Count) ? matchedMapLayouts[index] : null;
    }

    public override bool IsOnLastLevel(Dungeon a_dungeon, int a_mapSlotRunningTotal)
    {
        int dungeonEncounterCardCount = a_dungeon.EncounterCardCount;
        int totalDecksEncounterCardCount = 0;
        foreach (CardSet item in Challenge.Instance.Decks)
        {
            totalDecksEncounterCardCount += item.Cards.Count(c => c is EncounterCard);
        }
        int encounterCardCount = dungeonEncounterCardCount + totalDecksEncounterCardCount;

        List<MapLayoutData> matchedMapLayouts = new List<MapLayoutData>();

        foreach (MapLayoutSet localMapLayouts in a_dungeon.LocalMapLayoutSets)
        {
            foreach (MapLayoutSet.Entry item in localMapLayouts.Entries)
            {
                // A layout counts if it fits the cards left after a_mapSlotRunningTotal; with 20
                // cards and 15 covered, layouts of up to 5 slots qualify.
                if (item.Definition.Data.UnreservedSlotDataCount <= encounterCardCount - a_mapSlotRunningTotal)
                {
                    matchedMapLayouts.Add(item.Definition.Data);
                }
            }
        }

        return matchedMapLayouts.Count == 0;
    }

    public override void GetAnecdoteLocation(Dungeon a_dungeon, out int a_dungeonIndex, out int a_levelIndex)
    {
        int encounterCardCount = Challenge.Instance.DecksCardCount + a_dungeon.EncounterCardCount;

        a_dungeonIndex = 1;
        // Example: 9 cards give 4.5, floored to 4.
        a_levelIndex = Mathf.FloorToInt(encounterCardCount * 0.5f);
    }
}
