/*
 * Holds one dungeon level's map layout and exit card prefab. The constructor keeps a fresh
 * MapLayoutData filled by Clone from the argument, not the argument itself.
 */
using Fentera.Data;

[System.Serializable]
public class DungeonLevel
{
    private MapLayoutData m_mapLayoutData;
    private EncounterCard m_exitCardPrefab;

    public DungeonLevel(MapLayoutData a_mapLayoutData, EncounterCard a_exitCardPrefab)
    {
        m_mapLayoutData = new MapLayoutData();
        m_mapLayoutData.Clone(a_mapLayoutData);

        // The prefab is kept by reference; only the layout goes through Clone.
        m_exitCardPrefab = a_exitCardPrefab;
    }

    public MapLayoutData MapLayoutData
    {
        get { return m_mapLayoutData; }
    }

    public EncounterCard ExitCardPrefab
    {
        get { return m_exitCardPrefab; }
    }
}
