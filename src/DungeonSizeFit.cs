/*
 * A dungeon size that plans the whole run up front. Init lists every non-decreasing sequence of
 * layout slot counts that sums exactly to the challenge deck cards plus the dungeon's encounter
 * cards, with the length fixed to m_numLevels when that is non-zero, and picks one sequence at
 * random. Each GetMapLayoutData call moves to the next size in the plan and picks a layout of that
 * size, preferring ones not yet used; the final size marks the last level. Save and Load keep the
 * plan index, the position and the used layouts, but the plan list itself is rebuilt only by Init.
 */
using Fentera.Data;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DungeonSizeFit : DungeonSize
{
    /// <summary>
    /// One candidate plan: the slot counts of successive levels, non-decreasing when built by
    /// GetComboRecursive.
    /// </summary>
    public class Combo
    {
        public List<int> MapSizes = new List<int>();

        public Combo() { }

        public Combo(Combo a_combo)
        {
            MapSizes = new List<int>(a_combo.MapSizes);
        }

        /// <summary>
        /// Recomputed on every read by summing MapSizes.
        /// </summary>
        public int TotalComboSize
        {
            get
            {
                int comboSize = 0;
                for (int i = 0; i < MapSizes.Count; i++)
                {
                    comboSize += MapSizes[i];
                }
                return comboSize;
            }
        }
    }

    [SerializeField] private int m_numLevels = 0;
    /// <summary>
    /// Index into m_combos; CurrentCombo throws while m_combos is empty, which is the case before
    /// Init runs or after Init finds no fit.
    /// </summary>
    private int m_comboIndex = 0;
    private Combo CurrentCombo
    {
        get { return m_combos[m_comboIndex]; }
    }
    private List<Combo> m_combos = new List<Combo>();
    /// <summary>
    /// Starts at -1 so that the first GetMapLayoutData call moves to size 0.
    /// </summary>
    private int m_sizeIndex = -1;
    /// <summary>
    /// Layouts handed out so far; a layout is avoided until every layout of its size has been used.
    /// </summary>
    private List<MapLayoutData> m_usedMapLayoutData = new List<MapLayoutData>();

    /// <summary>
    /// Seeds one search for each starting size no larger than a_numCards. Example: sizes {2,3} with
    /// 7 cards and a free level count. Starting at 2 yields only [2,2,3]. Starting at 3 yields
    /// nothing, because 2 would break the order and [3,3] reaches 6 with no room for another 3.
    /// </summary>
    public static List<Combo> GetCombos(List<int> a_mapLayoutSizes, int a_numCards, int a_numLevels)
    {
        List<Combo> finishedCombos = new List<Combo>();

        for (int i = 0; i < a_mapLayoutSizes.Count; i++)
        {
            int size = a_mapLayoutSizes[i];
            if (size <= a_numCards) // Don't bother with maps that are too big
            {
                List<Combo> combos = new List<Combo>();

                Combo startCombo = new Combo();
                startCombo.MapSizes.Add(size);
                GetComboRecursive(a_mapLayoutSizes, a_numCards, a_numLevels, startCombo, combos);

                for (int j = 0; j < combos.Count; j++)
                {
                    finishedCombos.Add(combos[j]);
                }
            }
        }

        return finishedCombos;
    }

    /// <summary>
    /// A combo is finished when its sum equals a_cardLimit and, if a_numLevels is non-zero, its
    /// length equals a_numLevels. Otherwise it grows by every size that is not below its last size
    /// and does not overshoot the limit. Keeping sizes non-decreasing means each set of sizes
    /// appears once, in one order.
    /// </summary>
    private static void GetComboRecursive(List<int> a_mapLayoutSizes, int a_cardLimit, int a_numLevels, Combo a_combo, List<Combo> a_finishedCombos)
    {
        int totalComboSize = a_combo.TotalComboSize;
        if (totalComboSize == a_cardLimit && (a_numLevels == 0 || a_combo.MapSizes.Count == a_numLevels))
        {
            a_finishedCombos.Add(a_combo);
            return;
        }

        if (a_numLevels == 0 || a_combo.MapSizes.Count < a_numLevels)
        {
            for (int i = 0; i < a_mapLayoutSizes.Count; i++)
            {
                // Each branch gets its own copy so that sibling branches never share a MapSizes
                // list.
                Combo newCombo = new Combo(a_combo);

                int size = a_mapLayoutSizes[i];
                int lastSize = newCombo.MapSizes[newCombo.MapSizes.Count - 1];
                if (size >= lastSize && totalComboSize + size <= a_cardLimit)
                {
                    newCombo.MapSizes.Add(size);
                    GetComboRecursive(a_mapLayoutSizes, a_cardLimit, a_numLevels, newCombo, a_finishedCombos);
                }
            }
        }
    }

    public override bool IsOnLastLevel(Dungeon a_dungeon, int a_mapSlotRunningTotal)
    {
        // Ignores both arguments and depends only on the plan position that GetMapLayoutData
        // advances.
        return m_sizeIndex == CurrentCombo.MapSizes.Count - 1;
    }

    public override MapLayoutData GetMapLayoutData(Dungeon a_dungeon)
    {
        // Advances before reading. Past the end of the plan it returns null, and the index keeps
        // growing on later calls.
        m_sizeIndex++;

        // m_sizeIndex out of range
        if (m_sizeIndex < 0 || m_sizeIndex >= CurrentCombo.MapSizes.Count)
        {
            return null;
        }

        int size = CurrentCombo.MapSizes[m_sizeIndex];
        MapLayoutData mapLayoutData = GetMapLayoutDataOfSize(a_dungeon, size);

        // Recorded both for repeat avoidance and for Save.
        m_usedMapLayoutData.Add(mapLayoutData);

        return mapLayoutData;
    }

    public override DungeonSizeData Save()
    {
        DungeonSizeFitData savedData = new DungeonSizeFitData();
        savedData.ComboIndex = m_comboIndex;
        savedData.SizeIndex = m_sizeIndex;

        for (int i = 0; i < m_usedMapLayoutData.Count; i++)
        {
            savedData.UsedMapLayoutData.Add(new MapLayoutData(m_usedMapLayoutData[i]));
        }

        return savedData;
    }

    /// <summary>
    /// Appends to the used list instead of replacing it. m_combos is not saved, so Init must run
    /// first with the same inputs for ComboIndex to name the same plan; Init also rerolls
    /// m_comboIndex, so running it after Load would discard the loaded index.
    /// </summary>
    public override void Load(DungeonSizeData a_dungeonSizeData)
    {
        base.Load(a_dungeonSizeData);

        DungeonSizeFitData savedData = a_dungeonSizeData as DungeonSizeFitData;
        if (savedData != null)
        {
            m_comboIndex = savedData.ComboIndex;
            m_sizeIndex = savedData.SizeIndex;

            for (int i = 0; i < savedData.UsedMapLayoutData.Count; i++)
            {
                m_usedMapLayoutData.Add(new MapLayoutData(savedData.UsedMapLayoutData[i]));
            }
        }
    }

    public override void Init(Dungeon a_dungeon)
    {
        base.Init(a_dungeon);

        m_combos = GetCombos(a_dungeon, Challenge.Instance);

        // With no fit, m_comboIndex keeps its value and m_combos stays empty.
        if (m_combos.Count > 0)
            m_comboIndex = Random.Range(0, m_combos.Count);
        else
            Debug.LogError("DungeonSizeFit.Init unable to find any fits for " + a_dungeon + " in " + Challenge.Instance, a_dungeon);
    }

    public List<Combo> GetCombos(Dungeon a_dungeon, Challenge a_challenge)
    {
        // Load all the sizes, sort them smallest to biggest
        List<int> mapLayoutSizes = GetMapLayoutSizes(a_dungeon);

        // The chosen plan's sizes must sum to exactly this count.
        int cardCount = a_challenge.DecksCardCount + a_dungeon.EncounterCardCount;
        return GetCombos(mapLayoutSizes, cardCount, m_numLevels);
    }

    private MapLayoutData GetMapLayoutDataOfSize(Dungeon a_dungeon, int a_size)
    {
        List<MapLayoutData> possibleMapLayoutData = new List<MapLayoutData>();

        // Get all the map layouts that are the size of the slot count
        foreach (MapLayoutSet mapLayoutSet in a_dungeon.LocalMapLayoutSets)
        {
            foreach (MapLayoutSet.Entry entry in mapLayoutSet.Entries)
            {
                // Only an exact match on unreserved slot count qualifies.
                if (entry.Definition.Data.UnreservedSlotDataCount == a_size)
                    possibleMapLayoutData.Add(entry.Definition.Data);
            }
        }

        return GetUnusedMapLayoutData(possibleMapLayoutData);
    }

    /// <summary>
    /// Example: layouts A and B have size 3 and A is used, so B is returned. If both are used, only
    /// A and B are removed from the used list, leaving other sizes' history intact, and the call
    /// repeats with both available. An empty candidate list would repeat this step without end.
    /// </summary>
    private MapLayoutData GetUnusedMapLayoutData(List<MapLayoutData> a_possibleMapLayoutData)
    {
        // Use maps that have never been used first
        List<MapLayoutData> unusedMapLayoutData = a_possibleMapLayoutData.Where(m => !m_usedMapLayoutData.Contains(m)).ToList();
        if (!unusedMapLayoutData.Any())
        {
            // If we've run out, clear only those layouts from the used list and choose from all of them again
            for (int i = 0; i < a_possibleMapLayoutData.Count; i++)
            {
                m_usedMapLayoutData.Remove(a_possibleMapLayoutData[i]);
            }

            return GetUnusedMapLayoutData(a_possibleMapLayoutData);
        }

        int index = Random.Range(0, unusedMapLayoutData.Count);
        return unusedMapLayoutData[index];
    }

    private List<int> GetMapLayoutSizes(Dungeon a_dungeon)
    {
        List<int> mapLayoutSizes = new List<int>();

        // Get all the unique sizes of all map layouts, skipping size 0 when the level count is free
        foreach (MapLayoutSet mapLayoutSet in a_dungeon.LocalMapLayoutSets)
        {
            foreach (MapLayoutSet.Entry entry in mapLayoutSet.Entries)
            {
                int unreservedSlotDataCount = entry.Definition.Data.UnreservedSlotDataCount;
                // When the level count is free, size 0 is left out because it fits the
                // non-decreasing rule indefinitely and would let GetComboRecursive keep adding
                // zeros.
                if ((unreservedSlotDataCount > 0 || m_numLevels != 0) && !mapLayoutSizes.Contains(unreservedSlotDataCount))
                    mapLayoutSizes.Add(unreservedSlotDataCount);
            }
        }

        // Sort them from smallest to largest
        return mapLayoutSizes.OrderBy(s => s).ToList();
    }

    public override void GetAnecdoteLocation(Dungeon a_dungeon, out int a_dungeonIndex, out int a_levelIndex)
    {
        Combo combo = CurrentCombo;

        // Example: for plan [2,2,3] the dungeon index is floor(1.5) = 1, and the level index is
        // floor(2 × 0.5) = 1.
        a_dungeonIndex = Mathf.FloorToInt(combo.MapSizes.Count * 0.5f);
        a_levelIndex = Mathf.FloorToInt(combo.MapSizes[a_dungeonIndex] * 0.5f);
    }
}
