/*
 * Holds one challenge run's authored settings and its runtime state, and drives setup, saving and
 * difficulty for that run. These settings include starting stats, decks, dungeon prefabs,
 * campfire, end-run texts and score multipliers. Create destroys any earlier instance and
 * instantiates the prefab, and its Awake stores the static Instance. Create then calls Load, which
 * stores the card and data and spawns the dungeon, and resets global singletons. Start subscribes
 * the card, the objective listeners and the adventure-complete event, and OnDestroy undoes each of
 * them. SaveProgress and LoadProgress mirror each other field by field, and LoadProgress needs the
 * dungeon that Load creates. A player deck holding any card whose Id matches a brimstone prefab
 * raises the challenge card to Brimstone rarity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fentera.Data;
using Fentera.Environment;
using Fentera.EnvironmentalStates;
using NodeCanvas.Framework;
using UnityEngine;
using Fentera;
using ParadoxNotion.Serialization;
using static SplashScreenUI;

// Requirements checked for trial selection
public class Challenge : MonoBehaviour, ISerializationCallbackReceiver, ITaskHolderProxy, ICardHolder, ICardHolderProxy, ICardSetHolder, IStringLibraryOwner, IEncounterSource, IValidatable, IPlayerDeckDataOwner
{
  // Shared challenge requirements
  private static TierChallengeRequirement m_tierRequirement = new TierChallengeRequirement();
  /// <summary>
  /// Both requirement objects are static, so every Challenge shares them. CheckRequirements returns
  /// these same instances when their check fails.
  /// </summary>
  private static ChallengeStoryRequirement m_challengeStoryRequirement = new ChallengeStoryRequirement();

  public static readonly int MaxObjectiveChannels = 10;

  // Data
  [SerializeField] int m_version;
  /// <summary>
  /// Load replaces this with a new ChallengeData built from its argument, and Save hands out
  /// another new ChallengeData built from it, so callers never receive this field itself.
  /// </summary>
  [SerializeField] ChallengeData m_data;

  /// <summary>
  /// GetDungeonPrefabType and GetDungeonPrefab choose between this prefab and the tutorial one
  /// below. The attribute only stores the given name.
  /// </summary>
  [SerializeField, DungeonPrefab("")]
  Dungeon m_dungeonPrefab;
  [SerializeField, DungeonPrefab("Tutorial")]
  Dungeon m_tutorialDungeonPrefab;

  // Campfire
  [SerializeField, AssetLinkType(typeof(EncounterCard))]
  CardLink m_campfireCardLink;
  /// <summary>
  /// Runtime campfire instance, set by CreateCampfireCard or LoadProgress. SaveProgress writes its
  /// data only when it is non-null.
  /// </summary>
  EncounterCard m_campfireCard;
  [SerializeField] StringLink m_campfireLabel;

  [SerializeField] bool m_pingCampfireButton = true;
  [SerializeField] float m_pingCampfireHealthThreshold = 30f;
  [SerializeField] int m_pingCampfireFood = 1;

  // Blackboard parameters
  [SerializeField] float m_startingHealth = 100f;
  [SerializeField] float m_startingMaxHealth = 100f;

  /// <summary>
  /// Awake calls UpdateBBFields, which passes this object and m_blackboard to
  /// BBParameter.SetBBFields. The EatRate, EatAmount and health getters read .value from these
  /// parameters.
  /// </summary>
  [SerializeField] BBParameter<int> m_eatRate = 1;
  [SerializeField] BBParameter<int> m_eatAmount = 1;

  [SerializeField] BBParameter<float> m_healthFromEating = 5f;
  [SerializeField] BBParameter<float> m_healthFromStarving = -10f;
  // Obsolete backing fields
  [SerializeField, HideInInspector] string m_eatRateString;
  [SerializeField, HideInInspector] string m_eatAmountString;
  [SerializeField, HideInInspector] string m_healthFromEatingString;
  [SerializeField, HideInInspector] string m_healthFromStarvingString;

  [SerializeField] PoisonData m_poisonData;

  [SerializeField] int m_startingFood = 20;
  [SerializeField] int m_startingGold = 0;
  [SerializeField] int m_startingFame = 0;
  [SerializeField] int m_playerStartingDice = 3;
  [SerializeField] string m_leaderboardSuffix;
  [SerializeField] LeaderboardType m_leaderboardType;

  // Card records
  [SerializeField]
  List<EventListener> m_objectiveEventListeners = new List<EventListener>();
  [SerializeField]
  List<CardLink> m_dealerCards = new List<CardLink>();

  /// <summary>
  /// FormerlySerializedAs makes Unity load data stored under the name m_decks into this field.
  /// </summary>
  [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("m_decks")]
  List<CardSet> m_localDecks = new List<CardSet>();
  /// <summary>
  /// Decks resolves these links on every enumeration and drops any that resolve to null.
  /// Validatables returns the links themselves.
  /// </summary>
  [SerializeField]
  List<CardSetLink> m_sharedDecks = new List<CardSetLink>();

  [SerializeField] CardSetLink m_defaultEquipmentLink;

  [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("m_fallbackCardSets")]
  List<CardSet> m_localFallbackCardSets = new List<CardSet>();
  [SerializeField]
  List<CardSetLink> m_sharedFallbackCardSets = new List<CardSetLink>();

  [SerializeField] DeckRecommendationConfig m_recommendedDeckConfig = new DeckRecommendationConfig();
  [SerializeField] DeckRecommendationConfig m_recommendedLoadoutConfig = new DeckRecommendationConfig();

  [IncludeParseVariables, SerializeField]
  List<ObjectiveChannel> m_objectiveChannels = new List<ObjectiveChannel>();

  /// <summary>
  /// Defines the hard-mode cards. IsHardModeCard compares card Ids against the prefabs these links
  /// resolve to, and GetCards yields them.
  /// </summary>
  [SerializeField]
  List<CardLink> m_brimstoneCardPrefabs = new List<CardLink>();

/// <summary>
/// Each property resolves its link list again on every access, so the card lists follow the current
/// link targets.
/// </summary>
[Serializable]
  public class DeckRecommendationConfig : IValidatable
  {
    [SerializeField] List<CardLink> m_recommendedCardLinks = new List<CardLink>();
    [SerializeField] List<CardLink> m_deprecatedCardLinks = new List<CardLink>();
    [SerializeField] int m_newCardQuota = 2;
    [SerializeField] int m_tokenCardQuota = 2;

    public IEnumerable<Card> RecommendedCards { get { return m_recommendedCardLinks.Resolve<CardLink, Card>(); } }
    public IEnumerable<Card> DeprecatedCards { get { return m_deprecatedCardLinks.Resolve<CardLink, Card>(); } }
    public int NewCardQuota { get { return m_newCardQuota; } }
    public int TokenCardQuota { get { return m_tokenCardQuota; } }

    public IEnumerable<IValidatable> Validatables { get { return Enumerable.Empty<IValidatable>(); } }
    /// <summary>
    /// Each unresolved entry triggers its own failure callback. A recommended list with two null
    /// cards reports twice. Validatables is empty, so no nested objects are validated.
    /// </summary>
    public void Validate(UnityEngine.Object a_context, Action<UnityEngine.Object, string> a_failCallback)
    {
      foreach (Card recCard in RecommendedCards)
      {
        if (recCard == null)
          a_failCallback(a_context, "DeckRecommendationConfig has a null card in RecommendedCards");
      }

      foreach (Card deprecatedCard in DeprecatedCards)
      {
        if (deprecatedCard == null)
          a_failCallback(a_context, "DeckRecommendationConfig has a null card in DeprecatedCards");
      }
    }
  }

  // Campfire breaker check
  private Fentera.Data.AdventuresTrackingData m_adventuresTrackingData = new Fentera.Data.AdventuresTrackingData();

  // One score multiplier per category of points
  private float m_scoreMultiplierGlobal = 1f;
  /// <summary>
  /// ApplyScoreMultiplier multiplies a score by the global multiplier and then by exactly one of
  /// these per-category values. At the default of 1 they leave scores unchanged.
  /// </summary>
  private float m_scoreMultiplierTrials = 1f;
  private float m_scoreMultiplierEquipment = 1f;
  private float m_scoreMultiplierBlessings = 1f;
  private float m_scoreMultiplierCurses = 1f;
  private float m_scoreMultiplierAdventures = 1f;

  /// <summary>
  /// Runtime shop state. SaveProgress writes a ShopData built from it, and LoadProgress replaces it
  /// with one built from the save.
  /// </summary>
  private Fentera.Data.ShopData m_shopData = new Fentera.Data.ShopData();

  // Card
  private Card m_card;

  // Dungeon
  private Dungeon m_dungeon;

  /// <summary>
  /// GetDungeonPrefabType picks Tutorial only when the challenge has never been completed and a
  /// tutorial prefab is assigned.
  /// </summary>
  public enum DungeonType
  {
    Default,
    Tutorial,
  }

  // Settings
  [SerializeField]
  private string m_spriteName;

  public int Version { get { return m_version; } }
  public ChallengeData Data { get { return m_data; } }
  public string Id { get { return Data.Id; } }
  /// <summary>
  /// Awake sets this and OnDestroy clears it only while it still points at the dying object. Create
  /// destroys the previous holder before instantiating a new one.
  /// </summary>
  private static Challenge m_instance;

  public static Challenge Instance
  {
    get { return m_instance; }
  }

  public Dungeon DungeonPrefab
  {
    get { return m_dungeonPrefab; }
  }

  public Dungeon TutorialDungeonPrefab
  {
    get { return m_tutorialDungeonPrefab; }
  }

  public Dungeon Dungeon
  {
    get { return m_dungeon; }
  }

  public float StartingHealth
  {
    get { return m_startingHealth; }
  }

  public float StartingMaxHealth
  {
    get { return m_startingMaxHealth; }
  }

  public int EatRate
  {
    get { return m_eatRate.value; }
  }

  public int EatAmount
  {
    get { return m_eatAmount.value; }
  }

  public float HealthFromEating
  {
    get { return m_healthFromEating.value; }
  }

  public float HealthFromStarving
  {
    get { return m_healthFromStarving.value; }
  }

  public PoisonData ChallengePoisonData
  {
    get { return m_poisonData; }
  }

  public int StartingFood
  {
    get { return m_startingFood; }
  }

  public int StartingGold
  {
    get { return m_startingGold; }
  }

  public int StartingFame
  {
    get { return m_startingFame; }
  }

  public string LeaderboardSuffix
  {
    get { return m_leaderboardSuffix; }
  }

  public LeaderboardType LeaderboardType
  {
    get { return m_leaderboardType; }
  }

  public int PlayerStartingDice
  {
    get { return m_playerStartingDice; }
  }

  [SerializeField]
  private bool m_kallasBossBattle;
  public bool KallasBossBattle
  {
    get { return m_kallasBossBattle; }
  }

  public Card Card
  {
    get { return m_card; }
  }

  /// <summary>
  /// Null when m_card is not a ChallengeCard, and IsScored then returns false.
  /// </summary>
  public ChallengeCard ChallengeCard
  {
    get { return m_card as ChallengeCard; }
  }

  public string SpriteName
  {
    get { return m_spriteName; }
  }

  [SerializeField]
  private NodeCanvas.Framework.Blackboard m_blackboard;
  [SerializeField]
  private LocalStringLibrary m_stringLibrary;

  public NodeCanvas.Framework.Blackboard Blackboard
  {
    get { return m_blackboard; }
  }

  public StringLibrary StringLibrary
  {
    get { return m_stringLibrary; }
  }

  private StatusType m_statusType;

  public StatusType Status
  {
    get { return m_statusType; }
  }

  public DeckRecommendationConfig RecommendedDeckConfig
  {
    get { return m_recommendedDeckConfig; }
  }

  public DeckRecommendationConfig RecommendedLoadoutConfig
  {
    get { return m_recommendedLoadoutConfig; }
  }

  [SerializeField]
  private BBParameter m_analyticVariable;
  [SerializeField, HideInInspector]
  private string m_analyticVariableString;

  public BBParameter AnalyticVariable
  {
    get { return m_analyticVariable; }
    set { m_analyticVariable = value; }
  }

  /// <summary>
  /// Accumulated in Update only while the player counts as active, saved by SaveProgress and
  /// restored by LoadProgress.
  /// </summary>
  public float Timer
  {
    get { return m_timer; }
  }

  public EncounterCard CampfireCard
  {
    get { return m_campfireCard; }
  }

  public StringLink CampfireLabel
  {
    get { return m_campfireLabel; }
  }

  public bool PingCampfire
  {
    get { return m_pingCampfireButton; }
  }

  public float PingCampfireHealth
  {
    get { return m_pingCampfireHealthThreshold; }
  }

  public int PingCampfireFood
  {
    get { return m_pingCampfireFood; }
  }

  public bool WinGoldToken
  {
    get { return m_winGoldToken; }
    set { m_winGoldToken = value; }
  }

  public List<ObjectiveChannel> ObjectiveChannels
  {
    get { return m_objectiveChannels; }
  }

  /// <summary>
  /// Create copies HasSand and SandTimeProgress into HourglassController.
  /// </summary>
  public bool HasSand
  {
    get { return m_hasSandInHourglass; }
  }

  public float SandTimeProgress
  {
    get { return m_sandTimeProgress; }
  }

  public ChallengeSetupData ChallengeSetup
  {
    get { return m_challengeSetup; }
  }

  public SplashData SplashData
  {
    get { return m_firstTimeSplashData; }
  }

  public bool IsScored
  {
    get { return ChallengeCard != null ? ChallengeCard.IsScored : false; }
  }

  public Fentera.Data.AdventuresTrackingData AdventuresTrackingData
  {
    get { return m_adventuresTrackingData; }
  }

  [SerializeField]
  private MusicSetLink m_mapMusicSetLink;

  /// <summary>
  /// Resolves the link on every access.
  /// </summary>
  public MusicSet MapMusicSet
  {
    get { return m_mapMusicSetLink.Resolve(); }
  }

  public float ScoreMultiplierGlobal
  {
    get { return m_scoreMultiplierGlobal; }
    set { m_scoreMultiplierGlobal = value; }
  }

  public float ScoreMultiplierTrials
  {
    get { return m_scoreMultiplierTrials; }
    set { m_scoreMultiplierTrials = value; }
  }

  public float ScoreMultiplierEquipment
  {
    get { return m_scoreMultiplierEquipment; }
    set { m_scoreMultiplierEquipment = value; }
  }

  public float ScoreMultiplierBlessings
  {
    get { return m_scoreMultiplierBlessings; }
    set { m_scoreMultiplierBlessings = value; }
  }

  public float ScoreMultiplierCurses
  {
    get { return m_scoreMultiplierCurses; }
    set { m_scoreMultiplierCurses = value; }
  }

  public float ScoreMultiplierAdventures
  {
    get { return m_scoreMultiplierAdventures; }
    set { m_scoreMultiplierAdventures = value; }
  }

  /// <summary>
  /// Saved by SaveProgress and restored by LoadProgress, together with BlockCampfireAccess.
  /// </summary>
  private int m_disableCampfire;
  private bool m_blockCampfireAccess;
  /// <summary>
  /// Create sets this to DateTime.UtcNow. LoadProgress overwrites it with the saved start time.
  /// </summary>
  private DateTime m_startTime;
  private Fentera.EnvironmentalStates.EnvironmentStateType m_environmentStateType;

  public int DisableCampfire { get { return m_disableCampfire; } set { m_disableCampfire = value; } }

  public bool BlockCampfireAccess { get { return m_blockCampfireAccess; } set { m_blockCampfireAccess = value; } }

  public DateTime StartTime { get { return m_startTime; } }

  public Fentera.Data.ShopData ShopData { get { return m_shopData; } }

  public Fentera.EnvironmentalStates.EnvironmentStateType EnvironmentStateType { get { return m_environmentStateType; } set { m_environmentStateType = value; } }

  [IncludeParseVariables, SerializeField]
  private EndRunText m_challengeFailText;
  [IncludeParseVariables, SerializeField]
  private EndRunText m_combatDeathText;
  [IncludeParseVariables, SerializeField]
  private EndRunText m_woundsDeathText;
  [IncludeParseVariables, SerializeField]
  private EndRunText m_starvationDeathText;
  [IncludeParseVariables, SerializeField]
  private EndRunText m_forfeitText;
  public EndRunText ChallengeFailText { get { return m_challengeFailText; } }
  public EndRunText CombatDeathText { get { return m_combatDeathText; } }
  public EndRunText WoundsDeathText { get { return m_woundsDeathText; } }
  public EndRunText StarvationDeathText { get { return m_starvationDeathText; } }
  public EndRunText ForfeitText { get { return m_forfeitText; } }

  // Array to keep track of any rule changes authored from the challenge itself, these will be equipped after the player inventory is reset
  [SerializeField]
  private RuleChangeLink[] m_ruleChanges;

  [SerializeField, AssetLinkType(typeof(MapWall))]
  private MapWallLink m_mapWallLink;
  public MapWall MapWall { get { return m_mapWallLink.Resolve(); } }

  /// <summary>
  /// Counts only EncounterCard entries across local and shared decks. For example, a local deck
  /// with 3 encounters and 2 equipment cards plus a shared deck with 4 encounters gives 7. Shared
  /// links are resolved again on each read.
  /// </summary>
  public int DecksCardCount { get {
      var sum = 0;
      foreach (var deck in Decks)
        sum += deck.Cards.Count(c => c is EncounterCard);
      return sum;
    } }

  /// <summary>
  /// Null when the link resolves to a card that is not an EncounterCard.
  /// </summary>
  public EncounterCard CampfireCardPrefab
  {
    get { return m_campfireCardLink.Resolve() as EncounterCard; }
  }

  public CardSet DefaultEquipment
  {
    get
    {
      return m_defaultEquipmentLink.Resolve();
    }
  }

  public IEnumerable<Card> DealerCards { get { return m_dealerCards.Resolve<CardLink, Card>(); } }

  /// <summary>
  /// Local decks come first in list order and are yielded as they are, including null entries.
  /// Shared links that resolve to null are skipped. GetCardSets filters the local nulls out, and
  /// Validate reports them.
  /// </summary>
  public IEnumerable<CardSet> Decks {
    get {
      for (var i = 0; i < m_localDecks.Count; ++i)
        yield return m_localDecks[i];
      for (var i = 0; i < m_sharedDecks.Count; ++i) {
        var cardSet = m_sharedDecks[i].Resolve();
        if (cardSet != null)
          yield return cardSet;
      }
    }
  }
  /// <summary>
  /// Unlike Decks, shared links are yielded even when they resolve to null. GetCardSets drops those
  /// nulls.
  /// </summary>
  public IEnumerable<CardSet> FallbackCardSets {
    get {
      for (var i = 0; i < m_localFallbackCardSets.Count; ++i)
        yield return m_localFallbackCardSets[i];
      for (var i = 0; i < m_sharedFallbackCardSets.Count; ++i)
        yield return m_sharedFallbackCardSets[i].Resolve();
    }
  }

  /// <summary>
  /// Counts how many ChallengeData entries with TimesCompleted above 0 share the Id of each
  /// challenge in the set, not the sum of TimesCompleted. For example, two completed entries for Id
  /// A and one uncompleted entry for Id B, with a set holding A and B, gives 2. A challenge prefab
  /// listed twice in the set is counted twice.
  /// </summary>
  public static int GetCompletedCount(ChallengeSet a_challengeSet, List<ChallengeData> a_challengeData)
  {
    int completedCount = 0;
    int count = a_challengeData.Count;

    // The dictionary is static scratch space, so it must be emptied or counts from the previous
    // call would carry over.
    s_timesCompleted.Clear();
    for (int i = 0; i < count; i++)
    {
      ChallengeData challengeData = a_challengeData[i];
      if (challengeData.TimesCompleted > 0)
      {
        int timesCompleted = 0;
        s_timesCompleted.TryGetValue(challengeData.Id, out timesCompleted);
        s_timesCompleted[challengeData.Id] = timesCompleted + 1;
      }
    }

    foreach (ChallengeCard challengeCard in a_challengeSet.ChallengeCardPrefabs)
    {
      int timesCompleted;
      if (s_timesCompleted.TryGetValue(challengeCard.ChallengePrefab.Id, out timesCompleted))
        completedCount += timesCompleted;
    }

    return completedCount;
  }

  private static Dictionary<string, int> s_timesCompleted = new Dictionary<string, int>();

  public static void SaveToProfile(Challenge a_challenge)
  {
    SaveToProfile(a_challenge.Save());
  }

  /// <summary>
  /// Replaces the first profile entry with a matching Id, or appends when there is none. The object
  /// passed in is stored as it is. The Challenge overload passes the result of Save.
  /// </summary>
  public static void SaveToProfile(ChallengeData a_challengeData)
  {
    // Save to profile
    ProfileData profileData = ProfileManager.Instance.Profile;

    int updatedDataCount = profileData.ChallengeData.Count;
    for (int i = 0; i < updatedDataCount; i++)
    {
      if (profileData.ChallengeData[i].Id == a_challengeData.Id)
      {
        profileData.ChallengeData[i] = a_challengeData;
        return;
      }
    }

    profileData.ChallengeData.Add(a_challengeData);
  }

  #region Load

  // clears out all global states in the game related to challenges, including cards, inventory data
  public static Challenge Create(Challenge a_prefab, ChallengeCard a_card, ChallengeData a_data)
  {
    // Destroy takes effect at the end of the frame. The old object's OnDestroy then sees that
    // m_instance already points at the new instance created by Instantiate's Awake, and leaves it
    // set.
    if(Instance != null)
      Destroy(Instance.gameObject);

    Challenge challenge = Instantiate(a_prefab);
    // Load must run first, because InitDecks below reads challenge.Data and UpdateDifficulty reads
    // PlayerDeckData, and both come from the data Load stores.
    challenge.Load(a_card, a_data);

    // LoadProgress later replaces this with the saved start time when a run is resumed.
    challenge.m_startTime = DateTime.UtcNow;

    // Start cleanly
    if(!Game.IsDevRun)
      InitDecks(challenge, challenge.Data);

    // Init player
    if(Player.Instance != null)
      Player.Instance.Reset();

    // Rule change
    if(FactionRuleChanges.Instance != null)
      FactionRuleChanges.Instance.ResetData();

    // Init runtime stats
    if(ChallengeStats.Instance != null)
      ChallengeStats.Instance.Init();

    // Init global blackboard
    if(GlobalBlackboardManager.Instance != null)
      GlobalBlackboardManager.Instance.ResetChallenges();

    // Clear session card pool cache
    UIBossLoadoutState_Category.ClearCardPool();

    // Set hourglass status
    HourglassController.HasSand = challenge.HasSand;
    HourglassController.Progress = challenge.SandTimeProgress;

    // Reset boss book pages
    SnekBookController.NextPage();
    ShadowRealmTableProp.InitShadowRealm();

    // Sets the challenge card's rarity from the player deck data now held in Data.
    UpdateDifficulty(challenge);

    //Refresh rarity shaders
    challenge.Card.UpdateRarityAppearance(false);

    return challenge;
  }

  /// <summary>
  /// Sets the challenge card's rarity to Brimstone or Common, as decided by GetDifficulty.
  /// </summary>
  static void UpdateDifficulty(Challenge a_challenge)
  {
    CardRarity rarity = a_challenge.GetDifficulty();
    Card.OverrideRarity(a_challenge.Card, rarity, false);
  }

  /// <summary>
  /// Every card instance gets a rarity override. The override stays -1 unless the card is a
  /// hard-mode card whose Id also appears in one of the player's four deck lists, in which case it
  /// is Brimstone.
  /// </summary>
  public static void UpdateDifficulties(Challenge a_challenge, IEnumerable<Card> a_cardInstances)
  {
    // Update challenge card rarity
    UpdateDifficulty(a_challenge);

    if (a_cardInstances != null)
    {
      foreach (Card card in a_cardInstances)
      {
        // Update in-deck card rarity
        int overrideRarity = -1;
        if (a_challenge.IsHardModeCard(card.CardData))
        {
          overrideRarity = GetDeckCardHardModeDifficulty(card, a_challenge.PlayerDeckData);
        }

        Card.OverrideRarity(card.CardData, overrideRarity, false);
        card.UpdateRarityAppearance(true);
      }
    }
  }

  /// <summary>
  /// Single-card form that searches only the given deck list rather than all four PlayerDeckData
  /// lists. A null card still updates the challenge card's rarity.
  /// </summary>
  public static void UpdateDifficulties(Challenge a_challenge, Card a_card, List<Fentera.Data.CardData> a_deckData)
  {
    // Update challenge card rarity
    UpdateDifficulty(a_challenge);

    if (a_card != null)
    {
      // Update in-deck card rarity
      int overrideRarity = -1;
      if (a_challenge.IsHardModeCard(a_card.CardData))
      {
        overrideRarity = GetDeckCardHardModeDifficulty(a_card, a_deckData);
      }

      Card.OverrideRarity(a_card.CardData, overrideRarity, false);
      a_card.UpdateRarityAppearance(true);
    }
  }

  /// <summary>
  /// Checks the encounter, equipment, companion and loadout lists in that order and stops at the
  /// first match. A match always yields Brimstone, so the order only affects how early the search
  /// ends.
  /// </summary>
  static int GetDeckCardHardModeDifficulty(Card a_card, PlayerDeckData a_playerDeckData)
  {
    int difficulty = GetDeckCardHardModeDifficulty(a_card, a_playerDeckData.EncounterCardData);
    if (difficulty > -1)
      return difficulty;

    difficulty = GetDeckCardHardModeDifficulty(a_card, a_playerDeckData.EquipmentCardData);
    if (difficulty > -1)
      return difficulty;

    difficulty = GetDeckCardHardModeDifficulty(a_card, a_playerDeckData.CompanionCardData);
    if (difficulty > -1)
      return difficulty;

    difficulty = GetDeckCardHardModeDifficulty(a_card, a_playerDeckData.LoadoutCardData);
    if (difficulty > -1)
      return difficulty;

    return -1;
  }

  /// <summary>
  /// Matches by CardData Id. Returns Brimstone on the first match and -1 when nothing matches,
  /// including for an empty list.
  /// </summary>
  static int GetDeckCardHardModeDifficulty(Card a_card, List<CardData> a_deckData)
  {
    for (int i = 0; i < a_deckData.Count; ++i)
    {
      CardData cardData = a_deckData[i];
      if (a_card.CardData.Id == cardData.Id)
        return (int)CardRarity.Brimstone;
    }
    return -1;
  }

  /// <summary>
  /// Importing the player deck into the game the same way a challenge would, but non-destructively.
  /// Duplicate cards in the player's deck may be generated if the cards are not already in the deck.
  /// </summary>
  /// <param name="a_challenge"></param>
  /// <param name="a_data"></param>
  public static void InitDecks(Challenge a_challenge, ChallengeData a_data)
  {
    // Encounter Cards
    DeckGenerator<EncounterCard>.Data encounterDataInit = new DeckGenerator<EncounterCard>.Data()
    {
      Title = "Challenge Init Encounter",
      Owner = a_challenge,
      SourceCards = Player.Instance.DeckCardSet.Cards,
      DeckData = a_data.PlayerDeckData.EncounterCardData
    };
    // Encounter and equipment generators both draw from Player.Instance.DeckCardSet, and each is
    // paired with its own list in PlayerDeckData.
    ChallengeInitDeckGenerator<EncounterCard> encounterDeckInit = new ChallengeInitDeckGenerator<EncounterCard>(encounterDataInit);
    encounterDeckInit.Generate();

    // Equipment Cards
    DeckGenerator<EquipmentCard>.Data equipmentDataInit = new DeckGenerator<EquipmentCard>.Data()
    {
      Title = "Challenge Init Equipment",
      Owner = a_challenge,
      SourceCards = Player.Instance.DeckCardSet.Cards,
      DeckData = a_data.PlayerDeckData.EquipmentCardData
    };
    ChallengeInitDeckGenerator<EquipmentCard> equipmentDeckInit = new ChallengeInitDeckGenerator<EquipmentCard>(equipmentDataInit);
    equipmentDeckInit.Generate();

    // Loadout Cards
    DeckGenerator<Card>.Data loadoutDataInit = new DeckGenerator<Card>.Data()
    {
      Title = "Challenge Init Loadout",
      Owner = a_challenge,
      SourceCards = Player.Instance.LoadoutCardSet.Cards,
      DeckData = a_data.PlayerDeckData.LoadoutCardData
    };
    // Loadout cards come from the player's LoadoutCardSet instead of the deck card set.
    ChallengeInitDeckGenerator<Card> loadoutDeckInit = new ChallengeInitDeckGenerator<Card>(loadoutDataInit);
    loadoutDeckInit.Generate();
  }

  #endregion  
  
  /// <summary>
  /// For example, TimesCompleted 0 with no tutorial prefab assigned still returns Default.
  /// </summary>
  public static DungeonType GetDungeonPrefabType(Challenge a_challenge, ChallengeData a_data)
  {
    if (a_data.TimesCompleted == 0 && a_challenge.m_tutorialDungeonPrefab != null)
      return DungeonType.Tutorial;

    return DungeonType.Default;
  }

  // Reusable requirements on this challenge's third party components
  public static IChallengeRequirement CheckRequirements(ChallengeSet a_challengeSet, Challenge a_challenge, List<ChallengeData> a_challengeData)
  {
    // Challenge requirement, e.g. completed another challenge
    if (!m_challengeStoryRequirement.Check(a_challengeSet, a_challenge, a_challengeData))
      return m_challengeStoryRequirement;

    // Challenge Tier requirement
    if (!m_tierRequirement.Check(a_challengeSet, a_challenge, a_challengeData))
      return m_tierRequirement;

    // Find all requirements on the challenge
    foreach (IChallengeRequirement requirement in a_challenge.GetComponents<IChallengeRequirement>())
    {
      // Components are checked in the order GetComponents returns them. The first failure is
      // returned, and later requirements are not checked.
      if (!requirement.Check(a_challengeSet, a_challenge, a_challengeData))
        return requirement;
    }

    // Null means the story requirement, the tier requirement and every component requirement
    // passed.
    return null;
  }

  /// <summary>
  /// Runs during Instantiate, so Instance already points at the new object when Create calls Load.
  /// Objective channels get the string library here, before Start subscribes anything.
  /// </summary>
  private void Awake()
  {
    m_instance = this;

    for (int i = 0; i < ObjectiveChannels.Count; ++i)
    {
      ObjectiveChannel objectiveChannel = ObjectiveChannels[i];
      objectiveChannel.StringLibrary = this.StringLibrary;
    }

    // Update blackboard
    UpdateBBFields();
  }

  /// <summary>
  /// Subscriptions wait for Start, so Create's Load and global resets finish before any event
  /// handling begins.
  /// </summary>
  void Start()
  {
    // Initialize the card
    SubscribeCard();

    // Subscribe to challenge objective events
    SubscribeObjectives();

    // The event is static, so OnDestroy must remove this handler or the destroyed challenge would
    // keep receiving adventure completions.
    Adventure.OnAdventureComplete += OnAdventureComplete;
  }

  private void OnDestroy()
  {
    // Guards against a replaced instance clearing the reference that now belongs to its successor.
    if(this == m_instance)
      m_instance = null;

    Adventure.OnAdventureComplete -= OnAdventureComplete;

    UnsubscribeObjectives();
    UnsubscribeCard();
  }

  private float m_timer;

  /// <summary>
  /// Adds frame time only while both managers exist and the last button press is more recent than
  /// IdleTime. With IdleTime 30 and no press for 45 seconds, those frames are not counted.
  /// </summary>
  void Update()
  {
    if (InputManager.Instance && ChallengeManager.Instance && InputManager.Instance.TimeSinceAnyButtonDown < ChallengeManager.Instance.IdleTime)
    {
      m_timer += Time.deltaTime;
    }
  }

  #region Save+Load
  /// <summary>
  /// Returns a new ChallengeData built from m_data rather than m_data itself.
  /// </summary>
  public ChallengeData Save()
  {
    return new ChallengeData(m_data);
  }

  public ChallengeSaveData SaveProgress()
  {
    ChallengeSaveData saveData = new ChallengeSaveData();
    saveData.Version = m_version;

    saveData.StartTime = m_startTime;

    // LoadProgress restores channels by index, so this order must match ObjectiveChannels.
    for (int i = 0; i < ObjectiveChannels.Count; i++)
    {
      saveData.ObjectiveChannelData.Add(ObjectiveChannels[i].Save());
    }

    // Dungeon is created by Load, so SaveProgress assumes Load has run.
    saveData.DungeonData = Dungeon.Save();

    saveData.Timer = m_timer;

    if (CampfireCard != null)
    {
      saveData.CampfireCardData = CampfireCard.Save();
    }

    // Challenge Set
    saveData.ChallengeSet = ChallengeManager.Instance.ChallengeSet.AssetId;

    saveData.AdventuresTrackingData = new Fentera.Data.AdventuresTrackingData(m_adventuresTrackingData);
    saveData.ShopData = new Fentera.Data.ShopData(m_shopData);

    // Falls back to an empty list when FactionRuleChanges does not exist, so the saved field is
    // never null.
    List<FactionRuleChangeData> factionRuleChangeData = new List<FactionRuleChangeData>();
    if (FactionRuleChanges.Instance != null)
      factionRuleChangeData = FactionRuleChanges.Instance.Save();
    saveData.FactionRuleChangeData = factionRuleChangeData;

    // Stored as int, and LoadProgress casts it back to EnvironmentStateType.
    saveData.EnvironmentStateType = (int)m_environmentStateType;

    if(Blackboard != null)
    {
      saveData.BlackboardData = Blackboard.Save();
    }

    saveData.DisableCampfire = DisableCampfire;
    saveData.BlockCampfireAccess = BlockCampfireAccess;

    return saveData;
  }

  /// <summary>
  /// Spawns the dungeon as a child of this object. The prefab choice uses the data just stored, so
  /// the tutorial dungeon follows the incoming TimesCompleted. OnChallengeInit fires only after
  /// m_dungeon is set.
  /// </summary>
  public void Load(ChallengeCard a_challengeCard, ChallengeData a_challengeData)
  {
    m_card = a_challengeCard;
    m_data = new ChallengeData(a_challengeData);

    // Challenge dungeon
    DungeonType dungeonType = GetDungeonPrefabType(this, Data);

    Dungeon dungeonPrefab = GetDungeonPrefab(dungeonType);
    Dungeon dungeon = ObjectUtils.Instantiate(dungeonPrefab, transform);

    dungeon.Init(dungeonType);

    m_dungeon = dungeon;

    if (OnChallengeInit != null)
      OnChallengeInit(this);
  }

  public void LoadProgress(ChallengeSaveData a_saveData)
  {
    // The challenge set is restored before anything else reads ChallengeManager.
    ChallengeManager.Instance.SetChallengeSet(a_saveData.ChallengeSet);

    // Channels are matched by index. A saved list longer than ObjectiveChannels throws, and extra
    // live channels keep their current state.
    for (int i = 0; i < a_saveData.ObjectiveChannelData.Count; i++)
    {
      ObjectiveChannels[i].Load(a_saveData.ObjectiveChannelData[i]);
    }

    m_dungeon.Load(a_saveData.DungeonData);

    // Timer/StartTime
    m_timer = a_saveData.Timer;
    m_startTime = a_saveData.StartTime;

    // Create campfire card
    if (a_saveData.CampfireCardData != null)
    {
      // The campfire card is rebuilt inside DeckManager's CampfireDeck only when one was saved.
      // Otherwise m_campfireCard keeps its current value.
      m_campfireCard = global::Card.Create(a_saveData.CampfireCardData, DeckManager.Instance.CampfireDeck) as EncounterCard;
    }

    m_adventuresTrackingData = new Fentera.Data.AdventuresTrackingData(a_saveData.AdventuresTrackingData);
    m_shopData = new Fentera.Data.ShopData(a_saveData.ShopData);

    if (FactionRuleChanges.Instance != null)
      FactionRuleChanges.Instance.Load(a_saveData.FactionRuleChangeData);

    m_environmentStateType = (EnvironmentStateType)a_saveData.EnvironmentStateType;

    if(Blackboard != null)
    {
      Blackboard.Load(a_saveData.BlackboardData);
    }

    DisableCampfire = a_saveData.DisableCampfire;
    BlockCampfireAccess = a_saveData.BlockCampfireAccess;
  }
  #endregion

  // Returns the prefab of the corresponding dungeon type assigned in the challenge asset
  public Dungeon GetDungeonPrefab(DungeonType a_dungeonType)
  {
    switch (a_dungeonType)
    {
      case DungeonType.Default:
        return m_dungeonPrefab;
      case DungeonType.Tutorial:
        return m_tutorialDungeonPrefab;
    }

    throw new ArgumentOutOfRangeException();
  }

  /// <summary>
  /// Uses UnityEngine.Object's bool conversion, so a destroyed card is skipped just like a null
  /// one.
  /// </summary>
  private void SubscribeCard()
  {
    if (m_card)
    {
      m_card.SubscribeEventListeners();
    }
  }

  private void UnsubscribeCard()
  {
    if (m_card)
    {
      m_card.UnsubscribeEventListeners();
    }
  }

  /// <summary>
  /// With no EventManager, no listener is initialised or subscribed. Each listener is initialised
  /// before it is subscribed and before the trigger handler is attached.
  /// </summary>
  private void SubscribeObjectives()
  {
    EventManager eventManager = EventManager.Instance;
    if (eventManager != null)
    {
      foreach (EventListener eventListener in m_objectiveEventListeners)
      {
        // Initialize the event listener
        eventListener.Init();

        // Subscribe to events
        EventManager.Instance.Subscribe(eventListener);

        // Subscribe to trigger defined in challenge
        eventListener.OnHandleTrigger += HandleObjectiveListener;
      }
    }
  }

  /// <summary>
  /// Runs whether or not SubscribeObjectives subscribed anything, going through the static
  /// EventManager.Unsubscribe.
  /// </summary>
  private void UnsubscribeObjectives()
  {
    foreach (EventListener eventListener in m_objectiveEventListeners)
    {
      UnsubscribeObjective(eventListener);
    }
  }

  /// <summary>
  /// Public so a single objective listener can be detached before the challenge is destroyed.
  /// </summary>
  public void UnsubscribeObjective(EventListener a_listener)
  {
    EventManager.Unsubscribe(a_listener);
    a_listener.OnHandleTrigger -= HandleObjectiveListener;
  }

  /// <summary>
  /// Does no work of its own beyond answering true to the callback when one is given.
  /// </summary>
  private void HandleObjectiveListener(EventListener a_listener, Agent a_agent, Action<bool> a_callback)
  {
    // We're just adding to objective pool, so just return true
    if (a_callback != null)
      a_callback(true);
  }

  /// <summary>
  /// Set and read only through WinGoldToken. SaveProgress does not write it.
  /// </summary>
  private bool m_winGoldToken;

  /// <summary>
  /// The voice trigger fires only for Success and SuccessToken. Failure shares Fail's value, so it
  /// never triggers.
  /// </summary>
  public void SetStatus(StatusType a_statusType)
  {
    m_statusType = a_statusType;

    if (m_statusType == StatusType.Success || m_statusType == StatusType.SuccessToken)
    {
      Voice.Instance.PostTrigger(Voice.Trigger.ChallengeComplete);
    }
  }

  /// <summary>
  /// True for any EncounterCard, whichever challenge is asking.
  /// </summary>
  public bool HasDealersMark(Card a_card)
  {
    return a_card is EncounterCard;
  }

  #region UpdateBBFields

  /// <summary>
  /// Called from Awake. Call it again after m_blackboard changes so the BBParameter fields are
  /// bound through SetBBFields with the new blackboard.
  /// </summary>
  public void UpdateBBFields()
  {
    BBParameter.SetBBFields(this, m_blackboard);
  }

  #endregion

  #region DefaultEquipment

  /// <summary>
  /// Contains no yield return, so all of its work happens on the first MoveNext. A setup prop that
  /// has a ShadowRealmTableProp also activates the shared ShadowRealmTableProp instance. NoDeal
  /// skips the enemy card refresh. The a_isFirstChallenge argument is not read.
  /// </summary>
  public IEnumerator InitDefaultEquipment(bool a_isFirstChallenge)
  {
    // Init default equipment
    if (DefaultEquipment != null)
    {
      foreach (Card equipment in DefaultEquipment.Cards)
      {
        CardData equipmentData = equipment.CardData;
        // Default equipment cards without CardData are skipped rather than created.
        if (equipmentData == null)
          continue;

        AddEquipment(equipmentData);
      }
    }

    // Challenge Setup
    if (m_challengeSetup.CardTableProps != null)
    {
      for (int i = 0; i < m_challengeSetup.CardTableProps.Length; i++)
      {
        GameObject challengeProp = m_challengeSetup.CardTableProps[i];
        challengeProp.SetActive(true);
        if(challengeProp.GetComponent<ShadowRealmTableProp>())
          ShadowRealmTableProp.Instance.gameObject.SetActive(true);
      }
    }

    // No deal
    if (m_challengeSetup.NoDeal)
      yield break;

    // Enemy card refresh for campfire cost adjust
    CardTable.Instance.UpdateEnemyCards();

    yield break;
  }

  /// <summary>
  /// Assigns the given data a fresh Guid InstanceId and marks it Default before creating the card.
  /// The card is created in the out-of-action container and then reserved into ReserveDeck. Only
  /// the first shield becomes the last shield, and only while none is set.
  /// </summary>
  void AddEquipment(CardData a_data)
  {
    a_data.InstanceId = Guid.NewGuid().ToString();
    a_data.Default = true;

    // Create card
    EquipmentCard card = global::Card.Create(a_data, DeckManager.Instance.PlayerOutOfActionContainer, false) as EquipmentCard;

    // Reserve
    PlayerEquipment.Reserve(card, DeckManager.Instance.ReserveDeck);

    Inventory.Data inventoryData = Player.Instance.InventoryData;

    // Equip first shield
    if (inventoryData.LastShield == null && card.EquipmentCategory == Equipment.EquipmentType.Shield)
    {
      Inventory.SetLastShield(inventoryData, card.Equipment as ShieldRef, card);
    }

    Player.Instance.SeeCard(card);
  }

  #endregion

  #region CampfireCard

  /// <summary>
  /// When no campfire prefab resolves, nothing is created and m_campfireCard keeps its previous
  /// value.
  /// </summary>
  public void CreateCampfireCard(CardContainer a_container)
  {
    EncounterCard campfireCardPrefab = CampfireCardPrefab;
    if (campfireCardPrefab != null)
      m_campfireCard = global::Card.Create(campfireCardPrefab, a_container, true) as EncounterCard;
  }

  #endregion

  #region Analytics

  /// <summary>
  /// The run-local list and the profile counter both grow by one per adventure. When the list
  /// length beats BestAdventureProgress, for example 4 against 3, the best value becomes 4 and
  /// analytics are posted once. Reaching the same count again posts nothing.
  /// </summary>
  private void OnAdventureComplete(Adventure a_adventure)
  {
    // Record each adventure
    m_adventuresTrackingData.CompletedAdventures.Add(new Fentera.Data.AdventureTrackingData(a_adventure.TrackingData));

    // Increment profile tracker (doesn't reset on run end like member above)
    ProfileManager.Instance.Profile.AdventuresComplete++;

    if (OnAdventureEndEvent != null)
      OnAdventureEndEvent(this, a_adventure);

    // Inspect profile stats
    int completeCount = m_adventuresTrackingData.CompletedAdventures.Count;
    if(completeCount > Data.BestAdventureProgress)
    {
      // New best progress
      Data.BestAdventureProgress = completeCount;

      // Post analytics before returning to main menu
      Analytics.PostBestAdventureProgress(completeCount);
    }
  }

  /// <summary>
  /// For example, 10 points with global 1.5 and trials 1.25 gives 18.75, which CeilToInt rounds to
  /// 19. A negative result rounds toward zero, so -2.5 becomes -2. Any category not listed throws
  /// NotSupportedException.
  /// </summary>
  public int ApplyScoreMultiplier(ScoreCategoryEnum a_scoreCategory, int a_score)
  {
    float score = a_score * m_scoreMultiplierGlobal;

    switch(a_scoreCategory)
    {
      case ScoreCategoryEnum.CompletedTrialCards:
        score *= m_scoreMultiplierTrials;
        break;
      case ScoreCategoryEnum.SacrificedEquipment:
        score *= m_scoreMultiplierEquipment;
        break;
      case ScoreCategoryEnum.SacrificedBlessings:
        score *= m_scoreMultiplierBlessings;
        break;
      case ScoreCategoryEnum.WillingCurses:
        score *= m_scoreMultiplierCurses;
        break;
      case ScoreCategoryEnum.CompletedAdventureCards:
        score *= m_scoreMultiplierAdventures;
        break;
      default:
        throw new NotSupportedException();
    }

    return Mathf.CeilToInt(score);
  }

  #endregion

  // Equiping any rule changes authored in the challenge
  public void EquipRuleChanges()
  {
    // Each call creates and equips a new instance of every rule change that resolves. Unresolved
    // links are skipped, and a null array does nothing.
    if (m_ruleChanges != null)
    {
      for (int i = 0; i < m_ruleChanges.Length; i++)
      {
        RuleChange ruleChange = m_ruleChanges[i].Resolve();
        if (ruleChange != null)
        {
          RuleChange ruleChangeInstance = RuleChange.Create(ruleChange, null);
          PlayerRuleChanges.Equip(ruleChangeInstance);
        }
      }
    }
  }

  /// <summary>
  /// Contexts added through AddEndRunContext, keyed by end-run type. GetEndRunContext prefers them
  /// over the authored texts.
  /// </summary>
  private Dictionary<PlayerEndRunType, EndRunMenu.Context> m_endRunContext = new Dictionary<PlayerEndRunType, EndRunMenu.Context>();

  /// <summary>
  /// Adds a context or replaces the existing one, so the last one added for a type wins.
  /// </summary>
  public void AddEndRunContext(PlayerEndRunType a_endRunType, EndRunMenu.Context a_context)
  {
    if (!m_endRunContext.ContainsKey(a_endRunType))
      m_endRunContext.Add(a_endRunType, a_context);
    else
      m_endRunContext[a_endRunType] = a_context;
  }

  // Get's End Run Context from card, otherwise tries to find it in the challenge
  public EndRunMenu.Context GetEndRunContext(PlayerEndRunType a_endRunType, PlayerDeathType a_deathType)
  {
    EndRunMenu.Context endRunContext = null;

    // A stored context wins for its end-run type whatever the death type is. Otherwise a context
    // is built from the authored text using this challenge's string library for both lines. The
    // result is null when no valid text exists.
    if (!m_endRunContext.TryGetValue(a_endRunType, out endRunContext))
    {
      EndRunText endRunText = GetEndRunText(a_endRunType, a_deathType);
      if (endRunText != null)
      {
        endRunContext = new EndRunMenu.Context()
        {
          TitleText = endRunText.Title,
          TitleStringLib = this.StringLibrary,
          SubtitleText = endRunText.Subtitle,
          SubtitleStringLib = this.StringLibrary
        };
      }
    }

    return endRunContext;
  }

  /// <summary>
  /// For example, Challenge with Status InProgress returns null, Death with Wounds returns the
  /// wounds text, and Statistics returns the combat text only for a combat death. A text without a
  /// key in either its title or its subtitle is treated as missing.
  /// </summary>
  EndRunText GetEndRunText(PlayerEndRunType a_endRunType, PlayerDeathType a_deathType)
  {
    EndRunText endRunText = null;

    // Challenge Fail screen is determined by Challenge.Status, since challenge fail may happen regardless of player death
    if (a_endRunType == PlayerEndRunType.Challenge && Status == StatusType.Fail)
    {
      endRunText = m_challengeFailText;
    }
    else if (a_endRunType == PlayerEndRunType.Forfeit)
    {
      endRunText = m_forfeitText;
    }
    else if (a_endRunType == PlayerEndRunType.Death)
    {
      if (a_deathType == PlayerDeathType.Combat)
      {
        endRunText = m_combatDeathText;
      }
      else if (a_deathType == PlayerDeathType.Starvation)
      {
        endRunText = m_starvationDeathText;
      }
      else if (a_deathType == PlayerDeathType.Wounds)
      {
        endRunText = m_woundsDeathText;
      }
    }
    else if (a_endRunType == PlayerEndRunType.Statistics && a_deathType == PlayerDeathType.Combat)
    {
      endRunText = m_combatDeathText;
    }

    if (endRunText != null && !endRunText.IsValid)
      endRunText = null;

    return endRunText;
  }

  /// <summary>
  /// Brimstone when any card in the encounter, equipment, companion or loadout lists is a hard-mode
  /// card, and Common otherwise, including when all four lists are empty.
  /// </summary>
  private CardRarity GetDifficulty()
  {
    CardRarity rarity = GetDeckDifficulty(PlayerDeckData.EncounterCardData);
    if (rarity == CardRarity.Brimstone)
      return rarity;

    rarity = GetDeckDifficulty(PlayerDeckData.EquipmentCardData);
    if (rarity == CardRarity.Brimstone)
      return rarity;

    rarity = GetDeckDifficulty(PlayerDeckData.CompanionCardData);
    if (rarity == CardRarity.Brimstone)
      return rarity;

    rarity = GetDeckDifficulty(PlayerDeckData.LoadoutCardData);
    if (rarity == CardRarity.Brimstone)
      return rarity;

    return CardRarity.Common;
  }

  CardRarity GetDeckDifficulty(List<CardData> a_cardData)
  {
    for (int i = 0; i < a_cardData.Count; ++i)
    {
      if (IsHardModeCard(a_cardData[i]))
        return CardRarity.Brimstone;
    }
    return CardRarity.Common;
  }

  #region Serialization Callbacks

  /// <summary>
  /// Empty because only the read-side callback of ISerializationCallbackReceiver is needed.
  /// </summary>
  public void OnBeforeSerialize()
  {
  }

  public void OnAfterDeserialize()
  {
    // All of the string-to-parameter conversion below is skipped when JSONSerializer runtime
    // optimisations are on and GetInstanceID is positive.
    if (JSONSerializer.RuntimeOptimisations && GetInstanceID() > 0)
      return;

    if (!string.IsNullOrEmpty(m_eatRateString))
    {
      m_eatRate = JSONSerializer.Deserialize<BBParameter<int>>(m_eatRateString);
    }

    if (!string.IsNullOrEmpty(m_eatAmountString))
    {
      m_eatAmount = JSONSerializer.Deserialize<BBParameter<int>>(m_eatAmountString);
    }

    if (!string.IsNullOrEmpty(m_healthFromEatingString))
    {
      m_healthFromEating = JSONSerializer.Deserialize<BBParameter<float>>(m_healthFromEatingString);
    }

    if (!string.IsNullOrEmpty(m_healthFromStarvingString))
    {
      m_healthFromStarving = JSONSerializer.Deserialize<BBParameter<float>>(m_healthFromStarvingString);
    }

    if (!string.IsNullOrEmpty(m_analyticVariableString))
    {
      m_analyticVariable = JSONSerializer.Deserialize<BBParameter>(m_analyticVariableString);
    }

    // The serializer context is reset once, after all of the deserializations have run.
    JSONSerializer.ResetContext();
  }

  #endregion

  #region ITaskHolder

  /// <summary>
  /// Null objective listeners are skipped.
  /// </summary>
  public IEnumerable<ITaskHolder> GetTaskHolders()
  {
    for (int i = 0; i < m_objectiveEventListeners.Count; i++)
    {
      EventListener eventListener = m_objectiveEventListeners[i];
      if (eventListener != null)
        yield return eventListener;
    }
  }

  /// <summary>
  /// Yields each dungeon prefab that is assigned, so a challenge without a tutorial yields one.
  /// </summary>
  public IEnumerable<ITaskHolderProxy> GetTaskHolderProxies()
  {
    if (m_dungeonPrefab != null)
      yield return m_dungeonPrefab;
    if (m_tutorialDungeonPrefab != null)
      yield return m_tutorialDungeonPrefab;
  }

  #endregion

  /// <summary>
  /// Yields the campfire prefab, then the dealer cards, then the brimstone prefabs, skipping any
  /// link that resolves to null.
  /// </summary>
  public IEnumerable<Card> GetCards()
  {
    if (m_campfireCardLink != null)
    {
      Card campfireCardPrefab = m_campfireCardLink.Resolve();
      if (campfireCardPrefab != null)
        yield return campfireCardPrefab;
    }

    for (int i = 0; i < m_dealerCards.Count; i++)
    {
      Card dealerCard = m_dealerCards[i].Resolve();
      if (dealerCard != null)
        yield return dealerCard;
    }

    for(int i = 0; i < m_brimstoneCardPrefabs.Count; ++i)
    {
      Card card = m_brimstoneCardPrefabs[i].Resolve();
      if (card != null)
        yield return card;
    }
  }

  /// <summary>
  /// Wraps the blackboard in a new BlackboardCardHolder on each enumeration.
  /// </summary>
  public IEnumerable<ICardHolder> GetCardHolders()
  {
    if (m_blackboard != null)
      yield return new BlackboardCardHolder(m_blackboard);
    if (m_dungeonPrefab != null)
      yield return m_dungeonPrefab;
    if (m_tutorialDungeonPrefab != null)
      yield return m_tutorialDungeonPrefab;
  }

  public IEnumerable<ICardHolderProxy> GetCardHolderProxies()
  {
    if (m_dungeonPrefab != null)
      yield return m_dungeonPrefab;
    if (m_tutorialDungeonPrefab != null)
      yield return m_tutorialDungeonPrefab;
  }

  /// <summary>
  /// Yields the default equipment set, then the decks, then the fallback sets, dropping nulls from
  /// each source.
  /// </summary>
  public IEnumerable<CardSet> GetCardSets()
  {
    CardSet defaultEquipment = DefaultEquipment;
    if (defaultEquipment != null)
      yield return defaultEquipment;
    foreach (CardSet deck in Decks)
      if (deck != null)
        yield return deck;
    foreach (CardSet fallback in FallbackCardSets)
      if (fallback != null)
        yield return fallback;
  }

#region IValidatables

  public IEnumerable<IValidatable> Validatables { get { return m_sharedDecks.Cast<IValidatable>(); } }
  /// <summary>
  /// Decks already drops unresolved shared links, so only null local deck entries can trigger this
  /// failure.
  /// </summary>
  public void Validate(UnityEngine.Object a_context, Action<UnityEngine.Object, string> a_failCallback = null)
  {
    foreach (CardSet deck in Decks)
    {
      if (deck == null)
        a_failCallback(this, "Challenge has a null deck");
    }
  }

  public PlayerDeckData PlayerDeckData
  {
    get { return Data.PlayerDeckData; }
  }

#endregion

  /// <summary>
  /// Resolves every brimstone link on each call, so the cost grows with the list's length. A match
  /// needs equal CardData Id.
  /// </summary>
  public bool IsHardModeCard(CardData a_cardData)
  {
    for (int i = 0; i < m_brimstoneCardPrefabs.Count; ++i)
    {
      Card card = m_brimstoneCardPrefabs[i].Resolve();
      if (card != null && a_cardData.Id == card.CardData.Id)
        return true;
    }
    return false;
  }

  /// <summary>
  /// Empty handlers, so deck changes made through IPlayerDeckDataOwner trigger nothing here.
  /// </summary>
  public void OnCardDataAddedToDeck(CardData a_cardData, List<CardData> a_cardDataList)
  {
  }

  public void OnCardDataRemovedFromDeck(CardData a_cardData, List<CardData> a_cardDataList)
  {
  }

  /// <summary>
  /// IsValid is true when either the title or the subtitle has a key, so a subtitle alone is
  /// enough.
  /// </summary>
  [Serializable]
  public class EndRunText
  {
    [IncludeParseVariables]
    public VariableString Title;

    [IncludeParseVariables]
    public VariableString Subtitle;

    public bool IsValid
    {
      get
      {
        if (Title != null && Title.HasKey)
          return true;
        if (Subtitle != null && Subtitle.HasKey)
          return true;

        return false;
      }
    }
  }

  #region Events

  /// <summary>
  /// The two events below are static, so their subscribers stay attached across challenge
  /// instances.
  /// </summary>
  public delegate void AdventureDelegate(Challenge a_challenge, Adventure a_adventure);

  public delegate void ChallengeDelegate(Challenge a_challenge);

  public static ChallengeDelegate OnChallengeInit;

  public static AdventureDelegate OnAdventureEndEvent;

  #endregion

  #region BackingFieldsForSerialization

  [SerializeField]
  private bool m_hasSandInHourglass;

  /// <summary>
  /// Copied into HourglassController.Progress by Create, and limited to 0 through 1 in the
  /// inspector.
  /// </summary>
  [SerializeField]
  [Range(0.0f, 1.0f)]
  private float m_sandTimeProgress;

  #endregion

  /// <summary>
  /// InitDefaultEquipment activates CardTableProps, and NoDeal ends it before the enemy card
  /// refresh.
  /// </summary>
  [Serializable]
  public struct ChallengeSetupData
  {
    public CardTableLoader.CardTableSceneType CardTableScene;
    public bool NoDeal;
    public bool HasIntro;
    public IntroCutscene Intro;
    public GameObject[] CardTableProps;
  }

  [SerializeField]
  private ChallengeSetupData m_challengeSetup;

  [SerializeField]
  private SplashData m_firstTimeSplashData;

  /// <summary>
  /// SetStatus stores the value, and GetEndRunText picks the fail text only when it equals Fail.
  /// </summary>
  public enum StatusType
  {
    InProgress,
    Success,
    Fail,
    SuccessToken,
    /// <summary>
    /// Fail as TokenManager names it: its lose container takes a failed challenge's card.
    /// </summary>
    Failure = Fail,
  }

  /// <summary>
  /// Only stores the name given on the dungeon prefab fields.
  /// </summary>
  public class DungeonPrefabAttribute : Attribute
  {
    public string Name;
    public DungeonPrefabAttribute(string a_name)
    {
      Name = a_name;
    }
  }
}
