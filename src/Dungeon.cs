/*
 * Holds the setup of one dungeon run and the list of levels built during it, and moves the run
 * from level to level through chains of events. Init stores the dungeon type and sets up the
 * dungeon size. EndLevel advances the level index and looks for the next map layout, asking the
 * adventure, then the dungeon size, then this component, and takes the first layout found. It then
 * fires end-of-level events, saves the finished map into the old level and either hands over to
 * the player's run end or discards the map. NextLevel appends the new level, builds its map in a
 * coroutine and then runs BeginLevel's event chain. Save and Load turn the level list, the level
 * index and the encounter histories into a DungeonData and back, and the difficulty offsets shift
 * the tier used when picking chance-shuffle and wheel-spin settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentera;
using Action = System.Action;
using Fentera.Data;
using NodeCanvas.Framework;
using UnityEngine;
using Agent = NodeCanvas.Framework.Agent;
using Random = UnityEngine.Random;

/// <summary>
/// Besides holding cards and tasks, the dungeon is itself a map layout source, and
/// MapLayoutDataSources asks it last.
/// </summary>
public class Dungeon : MonoBehaviour, ICardHolder, ICardHolderProxy, ITaskHolderProxy, IMapLayoutDataSource
{
    public delegate void DungeonDelegate(Dungeon a_dungeon);

    public delegate void DungeonCallbackDelegate(Dungeon a_dungeon, Action a_callback);

    public delegate void EndLevelDelegate(Dungeon a_dungeon, MapLayoutBuildData a_mapLayoutBuildData);

    /// <summary>
    /// CompanionCardCount turns Optional and Required into 1 companion and Prohibited into 0, and
    /// throws for None.
    /// </summary>
    public enum CompanionRequirementType
    {
        Optional,
        Required,
        Prohibited,
        None
    }

    /// <summary>
    /// One rule applies to one deck type, and GetRarityRules picks rules out by that Type.
    /// </summary>
    [Serializable]
    public struct CardRarityRule
    {
        public DeckType Type;
        public CardRarity Rarity;
        public RarityType Requirement;
        public int Limit;
    }

    public enum DeckType
    {
        Encounter,
        Equipment,
        Loadout
    }

    /// <summary>
    /// Applies to both required and limited.
    /// </summary>
    public enum RarityType
    {
        Limited,
        Required
    }

    /// <summary>
    /// Read by the static GetTransitionCardPrefab: Random picks any card, and Sequence cycles
    /// through the cards by level index.
    /// </summary>
    public enum OutSelectionMode
    {
        Random,
        Sequence
    }

    /// <summary>
    /// Keeps the chosen layout together with the source that gave it, so AddNewDungeonLevel can ask
    /// that same source for the level's transition card.
    /// </summary>
    public class MapLayoutBuildData
    {
        public MapLayoutData MapLayoutData;
        public IMapLayoutDataSource Source;
    }

    [SerializeField]
    private int m_encounterCardCount = 5;
    [SerializeField]
    private int m_equipmentCardCount = 5;
    [SerializeField]
    private int m_loadoutCardCount = 3;
    [SerializeField]
    private CompanionRequirementType m_companionRequirement = CompanionRequirementType.Required;
    [SerializeField]
    private bool m_useStockpiles = false;
    [SerializeField]
    private bool m_useRewardDeck = false;
    [SerializeField]
    private CardRarityRule[] m_rarityRules;
    [SerializeField]
    private List<MapLayoutSetLink> m_mapLayoutSetLinks = new List<MapLayoutSetLink>();
    [SerializeField, AssetLinkType( typeof( EncounterCard ) )]
    private CardLink m_entranceCardLink;
    [SerializeField, AssetLinkType( typeof( EncounterCard ) )]
    private List<CardLink> m_levelExitCardLinks = new List<CardLink>();
    [SerializeField]
    private OutSelectionMode m_levelExitSelectionMode = OutSelectionMode.Random;
    [SerializeField, AssetLinkType( typeof( EncounterCard ) )]
    private List<CardLink> m_dungeonEndCardLinks = new List<CardLink>();
    [SerializeField]
    private OutSelectionMode m_dungeonEndSelectionMode = OutSelectionMode.Random;
    [SerializeField]
    private DungeonSize m_dungeonSize;
    [SerializeField]
    private DungeonDifficultyLink m_dungeonDifficultyLink;
    [SerializeField]
    private ChanceShuffleDifficultyLink m_easyChanceShuffleLink;
    [SerializeField]
    private ChanceShuffleDifficultyLink m_mediumChanceShuffleLink;
    [SerializeField]
    private ChanceShuffleDifficultyLink m_hardChanceShuffleLink;
    [SerializeField]
    private ChanceShuffleDifficultyLink m_veryHardChanceShuffleLink;
    [SerializeField]
    private ChanceShuffleDifficultyLink m_superHardChanceShuffleLink;
    [SerializeField]
    private WheelSpinDifficultyLink m_easyWheelSpinLink;
    [SerializeField]
    private WheelSpinDifficultyLink m_mediumWheelSpinLink;
    [SerializeField]
    private WheelSpinDifficultyLink m_hardWheelSpinLink;
    [SerializeField]
    private WheelSpinDifficultyLink m_veryHardWheelSpinLink;
    [SerializeField]
    private WheelSpinDifficultyLink m_superHardWheelSpinLink;
    [SerializeField]
    private DungeonLevelDecksConfig m_levelDecksConfig;
    [SerializeField]
    private bool m_markPrefillMapCards = true;
    [SerializeField]
    private bool m_dontReuseDealerMarkedCards = false;
    /// <summary>
    /// Set only by Init.
    /// </summary>
    private Challenge.DungeonType m_dungeonType;
    /// <summary>
    /// Of the offsets below, only the chance and wheel difficulty offsets are used in this class,
    /// where they shift the tier in GetChanceShuffle and GetWheelSpin; the others are only stored
    /// and exposed.
    /// </summary>
    private int m_chanceDifficultyOffset;
    private int m_chanceShuffleCountOffset;
    private float m_chanceShuffleSpeedOffset;
    private int m_wheelDifficultyOffset;
    private float m_wheelTurnDurationOffset;
    private float m_wheelOutDurationOffset;
    private float m_wheelOutVarianceOffset;
    private int m_pendulumDifficultyOffset;
    private float m_pendulumTimeOffset;
    /// <summary>
    /// One entry per level built so far, in order. AddNewDungeonLevel and Load append to it, and
    /// the entry at m_levelIndex is the current level.
    /// </summary>
    private List<DungeonLevel> m_dungeonLevels = new List<DungeonLevel>();
    /// <summary>
    /// EndLevel raises this before the next level exists, so between EndLevel and NextLevel it
    /// equals the number of levels, and CurrentLevel would index past the end.
    /// </summary>
    private int m_levelIndex;
    /// <summary>
    /// When set, EndLevel passes it a continuation, and the level change goes on only when that
    /// continuation is invoked.
    /// </summary>
    public DungeonCallbackDelegate OnEndLevel;

    /// <summary>
    /// Throws while the list is empty or during the gap between EndLevel and NextLevel.
    /// </summary>
    public DungeonLevel CurrentLevel
    {
        get { return m_dungeonLevels[LevelIndex]; }
    }

    public bool CanEnter { get { return true; } }

    public List<DungeonLevel> DungeonLevels
    {
        get
        {
            return m_dungeonLevels;
        }
    }

    public int EncounterCardCount
    { 
        get
        {
            return m_encounterCardCount;
        }
    }

    public int EquipmentCardCount
    {
        get
        {
            return m_equipmentCardCount;
        }
    }

    public int LoadoutCardCount
    {
        get
        {
            return m_loadoutCardCount;
        }
    }

    public CompanionRequirementType CompanionRequirement
    {
        get
        {
            return m_companionRequirement;
        }
    }

    public DungeonSize Size
    {
        get
        {
            return m_dungeonSize;
        }
    }

    public int ChanceDifficultyOffset
    {
        get { return m_chanceDifficultyOffset; }
        set { m_chanceDifficultyOffset = value; }
    }

    public int ChanceShuffleCountOffset
    {
        get { return m_chanceShuffleCountOffset; }
        set { m_chanceShuffleCountOffset = value; }
    }

    public float ChanceShuffleSpeedOffset
    {
        get { return m_chanceShuffleSpeedOffset; }
        set { m_chanceShuffleSpeedOffset = value; }
    }

    public int WheelDifficultyOffset
    {
        get { return m_wheelDifficultyOffset; }
        set { m_wheelDifficultyOffset = value; }
    }

    public float WheelTurnDurationOffset
    {
        get { return m_wheelTurnDurationOffset; }
        set { m_wheelTurnDurationOffset = value; }
    }

    public float WheelOutDurationOffset
    {
        get { return m_wheelOutDurationOffset; }
        set { m_wheelOutDurationOffset = value; }
    }

    public float WheelOutVarianceOffset
    {
        get { return m_wheelOutVarianceOffset; }
        set { m_wheelOutVarianceOffset = value; }
    }

    public int PendulumDifficultyOffset
    {
        get { return m_pendulumDifficultyOffset; }
        set { m_pendulumDifficultyOffset = value; }
    }

    public float PendulumTimeOffset
    {
        get { return m_pendulumTimeOffset; }
        set { m_pendulumTimeOffset = value; }
    }

    public CardRarityRule[] RarityRules
    {
        get
        {
            return m_rarityRules;
        }
    }

    public Challenge.DungeonType Type
    {
        get { return m_dungeonType; }
    }

    public OutSelectionMode LevelExitSelectionMode
    {
        get { return m_levelExitSelectionMode; }
    }

    public OutSelectionMode DungeonEndSelectionMode
    {
        get { return m_dungeonEndSelectionMode; }
    }

    public DungeonLevelDecksConfig LevelDecksConfig
    {
        get { return m_levelDecksConfig; }
    }

    public bool MarkPrefillMapCards
    {
        get { return m_markPrefillMapCards; }
    }

    public bool UseStockpiles
    {
        get { return m_useStockpiles; }
    }

    public bool UseRewardDeck
    {
        get { return m_useRewardDeck; }
    }

	/// <summary>
	/// Only the sets linked on this component, without the adventure's or the size's sets.
	/// </summary>
	public IEnumerable<MapLayoutSet> LocalMapLayoutSets
	{
		get
		{
			return m_mapLayoutSetLinks.Resolve();
		}
	}

    public EncounterCard EntranceCardPrefab
    {
        get { return m_entranceCardLink.Resolve() as EncounterCard; }
    }

    public DungeonDifficulty Difficulty
    {
        get { return m_dungeonDifficultyLink.Resolve(); }
    }

    public IEnumerable<EncounterCard> LevelExitCards
	{
		get
		{
			return m_levelExitCardLinks.Resolve().Cast<EncounterCard>();
		}
	}

	public IEnumerable<EncounterCard> DungeonEndCards
	{
		get
		{
			return m_dungeonEndCardLinks.Resolve().Cast<EncounterCard>();
		}
	}

    public int LevelIndex
    {
        get { return m_levelIndex; }
    }

    public bool DontReuseDealerMarkedCards
    {
        get
        {
            return m_dontReuseDealerMarkedCards;
        }
    }

    /// <summary>
    /// Includes Dungeon Size, and Player's TrialsData.AdventureCard.Adventure.
    /// </summary>
	public IEnumerable<MapLayoutSet> AllMapLayoutSets
	{
		// The iterator is lazy, so the player and size are read when it is enumerated. The order
		// is adventure sets, then size sets, then local sets.
		get
		{
			Player player = Player.Instance;
			if( player != null )
			{
				AdventureCard adventureCard = player.TrialsData.AdventureCard;
				if( adventureCard != null )
				{
					foreach( MapLayoutSet set in adventureCard.Adventure.AllMapLayoutSets )
					{
						yield return set;
					}
				}
			}
			DungeonSize size = Size;
			if( size != null )
			{
				foreach( MapLayoutSet set in size.MapLayoutSets )
				{
					yield return set;
				}
			}
			foreach( MapLayoutSet set in LocalMapLayoutSets )
			{
				yield return set;
			}
		}
	}

    public int CompanionCardCount
    {
        get
        {
            switch( CompanionRequirement )
            {
                case CompanionRequirementType.Optional:
                case CompanionRequirementType.Required:
                    return 1;
                case CompanionRequirementType.Prohibited:
                    return 0;
                default:
                    // None has no companion count, so asking for it throws.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    public bool IsOnLastLevel
    {
        get
        {
            // Without a size the dungeon never reports its last level.
            if( Size == null )
            {
                return false;
            }
            // The size decides, based on the total unreserved slots of all levels so far.
            return Size.IsOnLastLevel( this, MapSlotRunningTotal );
        }
    }

	/// <summary>
	/// Filtering happens lazily on each enumeration of the result.
	/// </summary>
	public IEnumerable<CardRarityRule> GetRarityRules(DeckType a_type)
	{
		foreach( CardRarityRule rule in RarityRules )
		{
			if( rule.Type == a_type )
			{
				yield return rule;
			}
		}
	}

    public int MapSlotRunningTotal
    {
        get
        {
            // Adds up unreserved slots over every stored level, the current one included; for
            // example, levels with 6 and 8 slots give 14.
            int count = 0;
            foreach( DungeonLevel level in m_dungeonLevels )
            {
                count += level.MapLayoutData.UnreservedSlotDataCount;
            }
            return count;
        }
    }

    private void Start()
    {
        // Runs once on Unity's Start and applies the linked difficulty if there is one.
        DungeonDifficulty difficulty = Difficulty;
        if( difficulty != null )
        {
            difficulty.Apply();
        }
    }

    public void Init( Challenge.DungeonType a_dungeonType )
    {
        m_dungeonType = a_dungeonType;
        if( Size != null )
        {
            Size.Init( this );
        }
    }

    /// <summary>
    /// GetDungeonLevelData reads CurrentLevel, so this should only be called while LevelIndex
    /// points at an existing level.
    /// </summary>
    public DungeonData Save()
    {
        DungeonData data = new DungeonData();
        foreach( DungeonLevelData levelData in GetDungeonLevelData() )
        {
            data.DungeonLevelData.Add( levelData );
        }
        data.LevelIndex = LevelIndex;
        // The histories are copied, so later encounters do not change the saved data.
        data.DungeonEncounterHistory = new Dictionary<string, int>( Encounter.DungeonEncounterHistory );
        data.LevelEncounterHistory = new Dictionary<string, int>( Encounter.LevelEncounterHistory );
        if( Size != null )
        {
            data.DungeonSizeData = Size.Save();
        }
        return data;
    }

    public void Load( DungeonData a_data )
    {
        // Levels are appended to whatever the list already holds, not put in its place.
        foreach( DungeonLevelData levelData in a_data.DungeonLevelData )
        {
            EncounterCard levelTransition = null;
            if( levelData.ExitCardPrefabData != null )
            {
                // The exit card is found again by id; if the card found is not an EncounterCard,
                // the cast gives null.
                levelTransition = CardManager.Instance.GetCardById( levelData.ExitCardPrefabData.Id ) as EncounterCard;
            }
            DungeonLevel dunLevel = new DungeonLevel( levelData.MapLayoutData, levelTransition );
            m_dungeonLevels.Add( dunLevel );
        }
        m_levelIndex = a_data.LevelIndex;
        if( Size != null )
        {
            Size.Load( a_data.DungeonSizeData );
        }
		// Merging the histories: keys already in memory keep their current counts, and saved
		// entries only fill keys that are missing.
		Dictionary<string,int> dungeonEncounterHistory = Encounter.DungeonEncounterHistory;
		foreach( KeyValuePair<string,int> kvp in a_data.DungeonEncounterHistory )
		{
			if( !dungeonEncounterHistory.ContainsKey( kvp.Key ) )
			{
				dungeonEncounterHistory.Add( kvp.Key, kvp.Value );
			}
		}
		Dictionary<string,int> levelEncounterHistory = Encounter.LevelEncounterHistory;
		foreach( KeyValuePair<string,int> kvp in a_data.LevelEncounterHistory )
		{
			if( !levelEncounterHistory.ContainsKey( kvp.Key ) )
			{
				levelEncounterHistory.Add( kvp.Key, kvp.Value );
			}
		}
    }

    /// <summary>
    /// Asks each map layout data source in turn (the adventure, the dungeon size, then this dungeon)
    /// for the next map layout, and returns the first one found.
    /// </summary>
    public MapLayoutBuildData GetNextMapLayout()
    {
        Challenge challenge = Challenge.Instance;
        // A null result makes EndLevel_BuildNext end the dungeon path, calling back with no build
        // data.
        if( challenge == null )
        {
            return null;
        }
        if( challenge.Status != ChallengeStatus.Begin )
        {
            return null;
        }
        MapLayoutBuildData buildData = null;
        // The first source that returns a layout wins, so this dungeon's own GetMapLayoutData runs
        // only when the adventure and the size give nothing.
        foreach( IMapLayoutDataSource source in MapLayoutDataSources )
        {
            MapLayoutData mapLayoutData = source.GetMapLayoutData( this );
            if( mapLayoutData != null )
            {
                buildData = new MapLayoutBuildData()
                {
                    MapLayoutData = mapLayoutData,
                    Source = source,
                };
                break;
            }
        }
        return buildData;
    }

	private IEnumerable<IMapLayoutDataSource> MapLayoutDataSources
	{
		get
		{
			// The iterator is lazy: the adventure, then the size, then this component, each
			// included only if present.
			Player player = Player.Instance;
			if( player != null )
			{
				AdventureCard adventureCard = player.TrialsData.AdventureCard;
				if( adventureCard != null )
				{
					yield return adventureCard.Adventure;
				}
			}

			DungeonSize size = Size;
			if( size != null )
			{
				yield return size;
			}

			yield return this;
		}
	}

    public List<CardData> CreateStartingDeckData( PlayerCardSet a_cardSet )
    {
        // Cards from the set come first, then all encounter and equipment data from the
        // challenge's player deck data.
        List<CardData> cardData = new List<CardData>();
        foreach( Card card in a_cardSet.Cards )
        {
            if( UseCardSetData( card ) )
            {
                cardData.Add( card.Save() );
            }
        }
        AddEncounterCardData( cardData );
        AddEquipmentCardData( cardData );
        return cardData;
    }

    /// <summary>
    /// Leaves out hidden cards, encounter and equipment cards (those come from the deck data
    /// instead), and companions whose id is already in the deck's companion data, so no companion
    /// is added twice.
    /// </summary>
    private bool UseCardSetData( Card a_card )
    {
        if( a_card.CardData.Hidden )
        {
            return false;
        }
        if( a_card is EncounterCard )
        {
            return false;
        }
        if( a_card is EquipmentCard )
        {
            return false;
        }
        if( a_card is CompanionCard )
        {
            List<CardData> companionCardData = Challenge.Instance.PlayerDeckData.CompanionCardData;
            if( companionCardData.Any( c => c.Id == a_card.CardData.Id ) )
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Utility for other objects/components/placeholders to call to populate dungeon starting data for player decks.
    /// </summary>
    public void AddEncounterCardData( List<CardData> a_cardData )
    {
        // The deck data is copied before it is walked, so this still works if the caller passes
        // that same list.
        List<CardData> encounterCardData = new List<CardData>( Challenge.Instance.PlayerDeckData.EncounterCardData );
        foreach( CardData c in encounterCardData )
        {
            a_cardData.Add( c );
        }
    }

    /// <summary>
    /// Utility for other objects/components/placeholders to call to populate dungeon starting data for player decks.
    /// </summary>
    public void AddEquipmentCardData( List<CardData> a_cardData )
    {
        List<CardData> equipmentCardData = new List<CardData>( Challenge.Instance.PlayerDeckData.EquipmentCardData );
        foreach( CardData c in equipmentCardData )
        {
            a_cardData.Add( c );
        }
    }

    /// <summary>
    /// Two events run in a chain: the simple begin event, then the card begin event, and only then
    /// OnBeginLevel and the caller's callback.
    /// </summary>
    public void BeginLevel( Action a_callback )
    {
        Debug.Log( "Beginning Dungeon Level " + LevelIndex );
        EventManager.Trigger<SimpleEventBeginDungeonLevel>( Agent.Make( this ), a => OnSimpleBeginLevel( a_callback ) );
    }

    // This and all handlers are based off a_callback also being a "OnBeginLevel" event trigger for the Level Transition EncounterCard.
    private void OnSimpleBeginLevel( Action a_callback )
    {
        EventManager.Trigger<CardEventBeginDungeonLevel>( Agent.Make( this ), a => OnBeginLevel( a_callback ) );
    }

    private void OnBeginLevel( Action a_callback = null )
    {
        // Only on the first level, the map engages the slot the player last selected.
        if( LevelIndex == 0 )
        {
            Map map = Map.Instance;
            map.EngageSlot( map.LastSelectedSlot );
        }
        if( a_callback != null )
        {
            a_callback();
        }
    }

    public void EndLevel( EndLevelDelegate a_callback )
    {
        Debug.Log( "End Dungeon Level " + LevelIndex );
        // The index goes up before the hook and the events, so they already see the new level's
        // index.
        ++m_levelIndex;
        if( OnEndLevel != null )
        {
            OnEndLevel.Invoke( this, () => EndLevel_BuildNext( a_callback ) );
            return;
        }
        else
        {
            EndLevel_BuildNext( a_callback );
        }
    }

    private void EndLevel_BuildNext( EndLevelDelegate a_callback )
    {
        // If no source gives a layout, the end-of-level events and cleanup are skipped, and the
        // callback gets null build data.
        MapLayoutBuildData assembler = GetNextMapLayout();
        if( assembler != null )
        {
            EventManager.Trigger<CardEventEndDungeonLevel>( a => EndLevel_Event( assembler, a_callback ) );
        }
        else
        {
            a_callback( this, null );
        }
    }

    // Being effects any PlayerDataEvents, so another parallel step.
    private void EndLevel_Event( MapLayoutBuildData a_mapLayoutBuildData, EndLevelDelegate a_callback )
    {
        // The card end event runs first, then this simple end event, and cleanup happens only
        // after both.
        EventManager.Trigger<SimpleEventEndDungeonLevel>( a => EndLevel_Cleanup( a_mapLayoutBuildData, a_callback ) );
    }

    private void EndLevel_Cleanup( MapLayoutBuildData a_mapLayoutBuildData, EndLevelDelegate a_callback )
    {
        Map map = Map.Instance;
        // LevelIndex-1 is the level just finished, because EndLevel already moved the index. Its
        // stored layout takes the live map's state.
        DungeonLevels[LevelIndex-1].MapLayoutData.Clone( map.MapLayout.Save() );

        // Note this inverted usage for we aren't reverting the blocking but rather starting it,
        // this is so we immediately block input for the window of cleanup before display is 
        // disabled.
        UISelection.BlockSelection( map.SelectableGroup );

        // Player can go to BONUS stage, only opportunity to test for bonus is here (if nothing else).
        if( !Player.Instance.TryEndRun( PlayerDeathType.Wounds, () => a_callback( this, a_mapLayoutBuildData ) ) )
        {
            Map.Instance.DiscardMapLayout( new MapDiscard.DiscardData(), () => a_callback( this, a_mapLayoutBuildData ) );
        }
    }

    public void NextLevel( MapLayoutBuildData a_mapLayoutBuildData, Action a_callback )
    {
        // The level is added before the map coroutine starts, so LevelIndex once again points at a
        // real entry, the new last one.
        AddNewDungeonLevel( a_mapLayoutBuildData );
        StartCoroutine( Map.Instance.CreateNextMapLayout( this, false, () => BeginLevel( a_callback ) ) );
    }

    public void AddNewDungeonLevel( MapLayoutBuildData a_mapLayoutBuildData )
    {
        // The source that gave the layout chooses the transition card; LevelIndex has already
        // moved on to the new level at this point.
        EncounterCard levelTransition = a_mapLayoutBuildData.Source.GetTransitionCardPrefab( this, a_mapLayoutBuildData.MapLayoutData );

        DungeonLevel dunLevel = new DungeonLevel( a_mapLayoutBuildData.MapLayoutData, levelTransition );
        m_dungeonLevels.Add( dunLevel );
    }

    public void EndDungeon()
    {
        // Once the end event has run, the game switches to its post state.
        EventManager.Trigger<SimpleEventEndDungeon>( a => OnEndDungeon() );
    }

    private void OnEndDungeon()
    {
        Game.Instance.SetActiveGameState<GameState_Post>();
    }

    public List<DungeonLevelData> GetDungeonLevelData()
    {
        List<DungeonLevelData> result = new List<DungeonLevelData>();
        foreach( DungeonLevel level in m_dungeonLevels )
        {
            // Levels other than the current one are saved from their stored layout copies, while
            // the current one is read live from the map; this is checked by reference against
            // CurrentLevel.
            DungeonLevelData levelData = new DungeonLevelData();
            if( level.ExitCardPrefab != null )
            {
                levelData.ExitCardPrefabData = level.ExitCardPrefab.Save();
            }
            if( level != CurrentLevel )
            {
                levelData.MapLayoutData = new MapLayoutData();
                levelData.MapLayoutData.Clone( level.MapLayoutData );
            }
            else
            {
                levelData.MapLayoutData = Map.Instance.MapLayout.Save();
            }
            result.Add( levelData );
        }
        return result;
    }

    public void OnDeckBuilderComplete()
    {
        MenuManager menuManager = MenuManager.Instance;
        menuManager.Pop( menuManager.DeckBuilderSelectModeMenu.Priority );
        CardCamera.Instance.Remove( CardCamera.Instance.DeckBuilderCamera, 0f );
    }

    public ChanceShuffleDifficulty GetChanceShuffle( ChanceDifficulty a_difficulty )
    {
        ChanceShuffleDifficultyLink link;
        // The tier's integer value plus the offset is clamped to 0..4; for example, 2 plus an
        // offset of 3 gives 5, which clamps to 4. Without the clamp, a large offset would fall to
        // the throwing default.
        ChanceDifficulty difficulty = (ChanceDifficulty)Mathf.Clamp( (int)a_difficulty + ChanceDifficultyOffset, 0, 4 );
        switch( difficulty )
        {
            case ChanceDifficulty.Easy:
                link = m_easyChanceShuffleLink;
                break;
            case ChanceDifficulty.Medium:
                link = m_mediumChanceShuffleLink;
                break;
            case ChanceDifficulty.Hard:
                link = m_hardChanceShuffleLink;
                break;
            case ChanceDifficulty.VeryHard:
                link = m_veryHardChanceShuffleLink;
                break;
            case ChanceDifficulty.SuperHard:
                link = m_superHardChanceShuffleLink;
                break;
            default:
                throw new NotSupportedException();
        }
        return link.Resolve();
    }

    public WheelSpinDifficulty GetWheelSpin( WheelDifficulty a_difficulty )
    {
        WheelSpinDifficultyLink link;
        // Works like GetChanceShuffle: the tier value plus WheelDifficultyOffset is clamped to
        // 0..4 before the matching link is picked.
        WheelDifficulty difficulty = (WheelDifficulty)Mathf.Clamp( (int)a_difficulty + WheelDifficultyOffset, 0, 4 );
        switch( difficulty )
        {
            case WheelDifficulty.Easy:
                link = m_easyWheelSpinLink;
                break;
            case WheelDifficulty.Medium:
                link = m_mediumWheelSpinLink;
                break;
            case WheelDifficulty.Hard:
                link = m_hardWheelSpinLink;
                break;
            case WheelDifficulty.VeryHard:
                link = m_veryHardWheelSpinLink;
                break;
            case WheelDifficulty.SuperHard:
                link = m_superHardWheelSpinLink;
                break;
            default:
                throw new NotSupportedException();
        }
        return link.Resolve();
    }

    /// <summary>
    /// Returns null when there are no cards. Random picks with Random.Range, whose upper bound is
    /// excluded. Sequence wraps around; for example, 3 cards at level index 4 gives 4 % 3 = 1, the
    /// second card.
    /// </summary>
    public static EncounterCard GetTransitionCardPrefab( IEnumerable<EncounterCard> a_cards, int a_levelIndex, OutSelectionMode a_mode )
    {
        List<EncounterCard> cards = a_cards.ToList();
        int count = cards.Count;
        if( count > 0 )
        {
            switch( a_mode )
            {
                case OutSelectionMode.Random:
                    return cards[Random.Range( 0, count )];
                case OutSelectionMode.Sequence:
                    return cards[a_levelIndex % count];
                default:
                    throw new ArgumentOutOfRangeException( "a_mode", a_mode, null );
            }
        }
        return null;
    }

	/// <summary>
	/// Evaluates exclusively to this dungeon. Enumerates its entrance card, level exit cards and dungeon end cards.
	/// </summary>
	public IEnumerable<Card> GetCards()
	{
        // Entrance card first, if linked, then level exit cards, then dungeon end cards.
        EncounterCard entranceCard = EntranceCardPrefab;
        if( entranceCard != null )
        {
            yield return entranceCard;
        }
        foreach( EncounterCard card in LevelExitCards )
        {
            yield return card;
        }
        foreach( EncounterCard card in DungeonEndCards )
        {
            yield return card;
        }
	}

	/// <summary>
	/// Evaluates exclusively to this dungeon. Enumerates the map layout sets of this dungeon as card holders.
	/// </summary>
	public IEnumerable<ICardHolder> GetCardHolders()
	{
		foreach( MapLayoutSet set in m_mapLayoutSetLinks.Resolve() )
		{
			yield return set;
		}
	}

	/// <summary>
	/// Evalutes exclusively to this dungeon. Yields the DungeonLevelDecksConfig as a card holder proxy if it has one.
	/// </summary>
	public IEnumerable<ICardHolderProxy> GetCardHolderProxies()
	{
		if( m_levelDecksConfig != null )
		{
			yield return m_levelDecksConfig;
		}
	}

	public IEnumerable<ITaskHolder> GetTaskHolders()
	{
		// The dungeon holds no tasks directly; its tasks come through GetTaskHolderProxies.
		yield break;
	}

	/// <summary>
	/// Evaluates exclusively to this dungeon. Enumerates the map layout sets of this dungeon as task holder proxies.
	/// </summary>
	public IEnumerable<ITaskHolderProxy> GetTaskHolderProxies()
	{
		foreach( MapLayoutSet set in m_mapLayoutSetLinks.Resolve() )
		{
			yield return set;
		}
	}

	public MapLayoutData GetMapLayoutData( Dungeon a_dungeon )
	{
		// The slot budget is the challenge's deck card count plus this dungeon's encounter card
		// count. A layout fits if it has at least one unreserved slot and fewer than the budget
		// minus the slots already used; for example, 30 + 5 = 35 with 20 used lets layouts of 1 to
		// 14 slots through.
		int cardRunningTotal = Challenge.Instance.DecksCardCount + a_dungeon.EncounterCardCount;
		List<MapLayoutData> possibilities = new List<MapLayoutData>();
		// Only a_dungeon's local sets are searched here; the adventure and size sets are handled
		// by their own sources.
		foreach( MapLayoutSet set in a_dungeon.LocalMapLayoutSets )
		{
			foreach( MapLayoutSet.Entry entry in set.Entries )
			{
				int slotCount = entry.Definition.Data.UnreservedSlotDataCount;
				if( slotCount > 0 && slotCount < cardRunningTotal - a_dungeon.MapSlotRunningTotal )
				{
					possibilities.Add( entry.Definition.Data );
				}
			}
		}
		if( possibilities.Count == 0 )
		{
			return null;
		}
		// One fitting layout is picked at random, and null means this source has none.
		return possibilities[UnityEngine.Random.Range( 0, possibilities.Count )];
	}

	public EncounterCard GetTransitionCardPrefab( Dungeon a_dungeon, MapLayoutData a_mapLayoutData )
	{
		// Uses the dungeon's level exit cards, its current level index and its exit selection
		// mode.
		return GetTransitionCardPrefab( a_dungeon.LevelExitCards, a_dungeon.LevelIndex, a_dungeon.LevelExitSelectionMode );
	}
}
