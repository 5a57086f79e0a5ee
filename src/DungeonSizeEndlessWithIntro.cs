/*
 * An endless dungeon size that begins with an intro sequence. While the level index is below the
 * sequence length, it returns a random entry from the linked set at that index, then falls back to
 * the endless rules. MapLayoutSets also reports every intro set that resolves.
 */
using Fentera.Data;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DungeonSizeEndlessWithIntro : DungeonSizeEndless
{
    [SerializeField] private List<MapLayoutSetLink> m_introSequence = new List<MapLayoutSetLink>();

    public override IEnumerable<MapLayoutSet> MapLayoutSets
    {
        get
        {
            foreach (MapLayoutSet mapLayoutSet in base.MapLayoutSets)
            {
                yield return mapLayoutSet;
            }

            for (int i = 0; i < m_introSequence.Count; i++)
            {
                MapLayoutSet mapLayoutSet = m_introSequence[i].Resolve();
                if (mapLayoutSet != null)
                    yield return mapLayoutSet;
            }
        }
    }

    public override MapLayoutData GetMapLayoutData(Dungeon a_dungeon)
    {
        // Load intro if we still have levels in the sequence
        int levelIndex = a_dungeon.LevelIndex;
        // Example: with 2 intro links, levels 0 and 1 use the intro sets and level 2 onward uses
        // the base rules. The queue and the loop index are left untouched while intro layouts are
        // returned, and an unresolved link also falls through to the base rules.
        if (levelIndex < m_introSequence.Count)
        {
            MapLayoutSet mapLayoutSet = m_introSequence[levelIndex].Resolve();
            if (mapLayoutSet != null)
            {
                int index = Random.Range(0, mapLayoutSet.Entries.Count);
                return mapLayoutSet.Entries[index].Definition.Data;
            }
        }

        return base.GetMapLayoutData(a_dungeon);
    }
}
