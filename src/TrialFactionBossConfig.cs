/*
 * Asset, created from the asset menu, that holds boss and support monster settings for one
 * faction. Boss data is a list of MonsterConfig entries, one per faction. Each entry lists
 * MonsterCard prefabs and difficulty rows keyed by AI class type and an integer category. Each row
 * holds a list of count and Brimstone pairs. Support data adds quantity rows pairing a card
 * quantity with a Brimstone quantity. The asset only exposes these values read-only.
 */
using System;

using UnityEngine;

[CreateAssetMenu( menuName="TrialFactionBossConfig" )]
public class TrialFactionBossConfig : ScriptableObject
{
    //------------------------------------------------------------------
    // nested types

    [Serializable]
    public class MonsterConfig
    {
        public CreatureType                 Faction;
        public DifficultyData[]             DifficultyData;
        public MonsterCard[]                CardPrefabs;
    }

    [Serializable]
    public class BossConfig
    {
        public MonsterConfig[]      MonsterConfig;
    }

    [Serializable]
    public class SupportConfig
    {
        public MonsterConfig[]                  MonsterConfig;
        public SupportQuantityData[]            SupportQuantityData;
    }

    [Serializable]
    public class DifficultyData
    {
        public AIClassType          ClassType;
        public int                  Category;
        public MonsterData[]        MonsterData;
    }

    [Serializable]
    public class MonsterData
    {
        public int                  Count;
        public bool                 Brimstone;
    }

    [Serializable]
    public class SupportQuantityData
    {
        public int                  CardQuantity;
        public int                  BrimstoneQuantity;
    }

    //------------------------------------------------------------------
    // serialized fields

    [SerializeField]
    private CreatureType                               m_faction;

    [SerializeField]
    private BossConfig                                 m_bossData;

    [SerializeField]
    private SupportConfig                              m_supportData;

    //------------------------------------------------------------------
    // properties

    public CreatureType Faction
    {
        get { return m_faction; }
    }

    public BossConfig BossData
    {
        get { return m_bossData; }
    }

    public SupportConfig SupportData
    {
        get { return m_supportData; }
    }
}
