using System.Collections.Generic;
using Fentera;
using Fentera.Cameras;
using Fentera.Data;
using NodeCanvas.Framework;
using UnityEngine;
using Action = System.Action;

/// <summary>
/// The player across a run and between runs: the run's stats (components on this object), the
/// card collections built from the profile, the worn and carried cards, the trials, the score, and
/// how and whether the run ends. One player lives for the whole game session.
/// </summary>
[RequireComponent(typeof(PlayerCustomisation))]
[RequireComponent(typeof(PlayerHealthStat), typeof(PlayerMaxHealthStat))]
[RequireComponent(typeof(PlayerGoldStat), typeof(PlayerFoodStat))]
[RequireComponent(typeof(PlayerFameStat), typeof(PlayerPointsStat))]
[RequireComponent(typeof(PlayerPoisonStat), typeof(PlayerPoisonCounterStat))]
[RequireComponent(typeof(PlayerDefenceArmourStat), typeof(PlayerDefenceHelmStat))]
[RequireComponent(typeof(PlayerDefenceShieldStat), typeof(PlayerDefenceRingsStat))]
[RequireComponent(typeof(PlayerDefenceTotalStat))]
public class Player : MonoBehaviour
{
    /// <summary>
    /// What a score change is put down to: its category, on behalf of the source that scored it.
    /// </summary>
    public class ScoreSource : IStatModSource
    {
        private readonly ScoreCategoryEnum m_category;
        private readonly IStatModSource m_source;

        public ScoreSource(ScoreCategoryEnum a_category, IStatModSource a_source)
        {
            m_category = a_category;
            m_source = a_source;
        }

        public ScoreCategoryEnum Category
        {
            get { return m_category; }
        }

        /// <summary>
        /// The source that scored, or this score itself when nothing did.
        /// </summary>
        public IStatModSource StatModSource
        {
            get { return m_source != null ? m_source.StatModSource : this; }
        }
    }

    [SerializeField]
    private CardSet m_initialDeck;

    [SerializeField]
    private CardSet m_initialLoadout;

    /// <summary>
    /// The bundled prefab of the player's controller in combat.
    /// </summary>
    [SerializeField]
    [AssetBundleLink(typeof(GameObject), "player", true)]
    private string m_playerControllerPrefab;

    [SerializeField]
    private PlayerCamera m_playerCameraPrefab;

    private static Player m_instance;

    private PlayerCustomisation m_customisation;
    private PlayerHealthStat m_health;
    private PlayerMaxHealthStat m_maxHealth;
    private PlayerGoldStat m_gold;
    private PlayerFoodStat m_food;
    private PlayerFameStat m_fame;
    private PlayerPointsStat m_points;
    private PlayerPoisonStat m_poison;
    private PlayerPoisonCounterStat m_poisonCounter;
    private Dictionary<DefenceType, PlayerDefenceStat> m_defence = new Dictionary<DefenceType, PlayerDefenceStat>();

    private ModifiableFloat m_poisonStepsPerStack = new ModifiableFloat(0f);
    private ModifiableFloat m_poisonDamagePercent = new ModifiableFloat(0f);
    private ModifiableFloat m_poisonFoodHealingModifier = new ModifiableFloat(0f);

    private PlayerCardSet m_deckCardSet;
    private PlayerCardSet m_loadoutCardSet;
    private PlayerCardSet m_customisationCardSet;

    private Inventory.Data m_inventoryData = new Inventory.Data();
    private Modifiers.Data m_modifiersData = new Modifiers.Data();
    private Utilities.Data m_utilitiesData = new Utilities.Data();
    private RuleChanges.Data m_ruleChangesData = new RuleChanges.Data();
    private Trials.Data m_trialsData = new Trials.Data();
    private CompanionCard m_companionCard;

    private PlayerController m_playerController;
    private ScoreData m_runScore = new ScoreData();

    private int m_diceCount;
    private int m_diceRerolls;
    private bool m_apprenticeCombat;
    private PlayerDeathType m_pendingDeath;
    private PlayerDeathType m_deathType;
    private bool m_combatMode;

    /// <summary>
    /// Raised when the player's poison changes as a whole: stacks added, or the poison rules
    /// changed.
    /// </summary>
    public event Action OnPoison;

    /// <summary>
    /// Raised when the player has to eat and has no food left.
    /// </summary>
    public event Action OnStarve;

    #region Accessors
    public static Player Instance
    {
        get { return m_instance; }
    }

    public PlayerCustomisation Customisation
    {
        get { return m_customisation; }
    }

    public PlayerHealthStat Health
    {
        get { return m_health; }
    }

    public PlayerMaxHealthStat MaxHealth
    {
        get { return m_maxHealth; }
    }

    public PlayerGoldStat Gold
    {
        get { return m_gold; }
    }

    public PlayerFoodStat Food
    {
        get { return m_food; }
    }

    public PlayerFameStat Fame
    {
        get { return m_fame; }
    }

    /// <summary>
    /// What the player travels on: the food stat.
    /// </summary>
    public IStat<int> Fuel
    {
        get { return m_food; }
    }

    public PlayerPoisonStat Poison
    {
        get { return m_poison; }
    }

    /// <summary>
    /// Steps travelled since the last stack of poison took its toll.
    /// </summary>
    public PlayerPoisonCounterStat PoisonCounter
    {
        get { return m_poisonCounter; }
    }

    public ModifiableFloat PoisonStepsPerStack
    {
        get { return m_poisonStepsPerStack; }
    }

    public int PoisonStepsPerStack_Value
    {
        get { return Mathf.RoundToInt(m_poisonStepsPerStack.Value); }
    }

    /// <summary>
    /// The share of the player's current health that a stack of poison takes.
    /// </summary>
    public ModifiableFloat PoisonDamagePercent
    {
        get { return m_poisonDamagePercent; }
    }

    /// <summary>
    /// What eating heals while poisoned, as a share of what it heals otherwise.
    /// </summary>
    public ModifiableFloat PoisonFoodHealingModifier
    {
        get { return m_poisonFoodHealingModifier; }
    }

    public bool IsPoisoned
    {
        get { return m_poison.Get() > 0; }
    }

    public PlayerDefenceStat DefenceHelm
    {
        get { return m_defence[DefenceType.Helm]; }
    }

    public int DiceCount
    {
        get { return m_diceCount; }
    }

    public int DiceRerolls
    {
        get { return m_diceRerolls; }
    }

    public CardSet InitialDeck
    {
        get { return m_initialDeck; }
    }

    public CardSet InitialLoadout
    {
        get { return m_initialLoadout; }
    }

    public PlayerCardSet DeckCardSet
    {
        get { return m_deckCardSet; }
    }

    public PlayerCardSet LoadoutCardSet
    {
        get { return m_loadoutCardSet; }
    }

    public PlayerCardSet CustomisationCardSet
    {
        get { return m_customisationCardSet; }
    }

    public Inventory.Data InventoryData
    {
        get { return m_inventoryData; }
    }

    public Modifiers.Data ModifiersData
    {
        get { return m_modifiersData; }
    }

    public Utilities.Data UtilitiesData
    {
        get { return m_utilitiesData; }
    }

    public RuleChanges.Data RuleChangesData
    {
        get { return m_ruleChangesData; }
    }

    public Trials.Data TrialsData
    {
        get { return m_trialsData; }
    }

    /// <summary>
    /// The companion the player has equipped, set by PlayerCompanion.
    /// </summary>
    public CompanionCard CompanionCard
    {
        get { return m_companionCard; }
        set { m_companionCard = value; }
    }

    /// <summary>
    /// The player's controller in the current combat level, null outside combat.
    /// </summary>
    public PlayerController PlayerController
    {
        get { return m_playerController; }
    }

    public ScoreData RunScore
    {
        get { return m_runScore; }
    }

    /// <summary>
    /// True once the player has fought in apprentice mode this run; such a run posts no score.
    /// </summary>
    public bool ApprenticeCombat
    {
        get { return m_apprenticeCombat; }
        set { m_apprenticeCombat = value; }
    }

    /// <summary>
    /// True when the player has given up the run.
    /// </summary>
    public bool Forfeit
    {
        get { return m_pendingDeath == PlayerDeathType.Forfeit || m_deathType == PlayerDeathType.Forfeit; }
    }

    /// <summary>
    /// How the player died: as the run ended, else as set by SetPendingDeath (or kept as a combat
    /// ended), else from health (in combat or out of it). None while the player lives.
    /// </summary>
    public PlayerDeathType DeathType
    {
        get
        {
            if (m_deathType != PlayerDeathType.None)
            {
                return m_deathType;
            }
            if (m_pendingDeath != PlayerDeathType.None)
            {
                return m_pendingDeath;
            }
            if (m_health.Get() <= 0f)
            {
                return m_combatMode ? PlayerDeathType.Combat : PlayerDeathType.Wounds;
            }
            return PlayerDeathType.None;
        }
    }

    /// <summary>
    /// Why the run ends: Forfeit or Death once the player cannot go on (from the death itself, so
    /// that a fight's end shows it before TryEndRun ends the run), else Challenge (the challenge
    /// itself ends it).
    /// </summary>
    public PlayerEndRunType EndRunType
    {
        get
        {
            if (CanContinueRun())
            {
                return PlayerEndRunType.Challenge;
            }
            return Forfeit ? PlayerEndRunType.Forfeit : PlayerEndRunType.Death;
        }
    }
    #endregion

    #region Lifecycle
    private void Awake()
    {
        m_instance = this;
        DontDestroyOnLoad(gameObject);

        m_customisation = GetComponent<PlayerCustomisation>();
        m_health = GetComponent<PlayerHealthStat>();
        m_maxHealth = GetComponent<PlayerMaxHealthStat>();
        m_gold = GetComponent<PlayerGoldStat>();
        m_food = GetComponent<PlayerFoodStat>();
        m_fame = GetComponent<PlayerFameStat>();
        m_points = GetComponent<PlayerPointsStat>();
        m_poison = GetComponent<PlayerPoisonStat>();
        m_poisonCounter = GetComponent<PlayerPoisonCounterStat>();
        m_defence[DefenceType.Armour] = GetComponent<PlayerDefenceArmourStat>();
        m_defence[DefenceType.Helm] = GetComponent<PlayerDefenceHelmStat>();
        m_defence[DefenceType.Shield] = GetComponent<PlayerDefenceShieldStat>();
        m_defence[DefenceType.Rings] = GetComponent<PlayerDefenceRingsStat>();
        m_defence[DefenceType.Total] = GetComponent<PlayerDefenceTotalStat>();

        InitStats(null);
    }

    private void OnDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
        }
    }
    #endregion

    #region Profile
    /// <summary>
    /// Builds the player's deck, loadout and customisation collections from the loaded profile,
    /// replacing any made before.
    /// </summary>
    public void Init()
    {
        ProfileData profile = ProfileManager.Instance.Profile;

        ClearCardSets();
        m_deckCardSet = new PlayerCardSet(profile.DeckCardSetData, transform);
        m_loadoutCardSet = new PlayerCardSet(profile.LoadoutCardSetData, transform);
        m_customisationCardSet = new PlayerCardSet(profile.CustomisationCardSetData, transform);
    }

    public void SaveDeckCardSet()
    {
        m_deckCardSet.Save();
        ProfileManager.Instance.Profile.DeckCardSetData = m_deckCardSet.Data;
    }

    public void SaveLoadoutCardSet()
    {
        m_loadoutCardSet.Save();
        ProfileManager.Instance.Profile.LoadoutCardSetData = m_loadoutCardSet.Data;
    }

    /// <summary>
    /// Records a_card as seen in the profile (an aliased card under its alias), for the new-card
    /// marks.
    /// </summary>
    public void SeeCard(Card a_card)
    {
        string id = a_card.Alias.IsNull ? a_card.CardData.Id : a_card.Alias.Id;
        List<string> seenCards = ProfileManager.Instance.Profile.SeenCards;
        if (!seenCards.Contains(id))
        {
            seenCards.Add(id);
        }
    }

    /// <summary>
    /// Dresses the player for showing outside a run, as for the start of a_challenge: worn only
    /// in the challenge's default equipment.
    /// </summary>
    public void InitForCustomisation(Challenge a_challenge)
    {
        m_inventoryData = new Inventory.Data();

        CardSet defaultEquipment = a_challenge.DefaultEquipment;
        if (defaultEquipment != null)
        {
            foreach (Card card in defaultEquipment.Cards)
            {
                EquipmentCard equipmentCard = card as EquipmentCard;
                if (equipmentCard != null && Inventory.GetEquippedCard(m_inventoryData, equipmentCard.EquipmentCategory) == null)
                {
                    Inventory.Equip(m_inventoryData, equipmentCard.EquipmentCategory, equipmentCard.Equipment);
                }
            }
        }
    }

    private void ClearCardSets()
    {
        if (m_deckCardSet != null)
        {
            m_deckCardSet.Clear();
            m_loadoutCardSet.Clear();
            m_customisationCardSet.Clear();
        }
    }
    #endregion

    #region Run
    /// <summary>
    /// Starts a run of the current challenge: the stats take the challenge's starting values and
    /// the end of the last run is forgotten.
    /// </summary>
    public void Reset()
    {
        InitStats(Challenge.Instance);

        m_pendingDeath = PlayerDeathType.None;
        m_deathType = PlayerDeathType.None;
        m_apprenticeCombat = false;
        m_combatMode = false;
        m_runScore = new ScoreData();
        m_ruleChangesData = new RuleChanges.Data();
    }

    /// <summary>
    /// Empties the player's hands: nothing worn, reserved, blessed, cursed, carried or followed.
    /// </summary>
    public void ClearInventory()
    {
        m_inventoryData = new Inventory.Data();
        m_modifiersData = new Modifiers.Data();
        m_utilitiesData = new Utilities.Data();
        m_trialsData = new Trials.Data();
        m_companionCard = null;
    }

    /// <summary>
    /// Marks the player to die a_deathType at the next check (a forfeit, say, taken while a
    /// combat winds down).
    /// </summary>
    public void SetPendingDeath(PlayerDeathType a_deathType)
    {
        m_pendingDeath = a_deathType;
    }

    /// <summary>
    /// False once the player is dead or dying.
    /// </summary>
    public bool CanContinueRun()
    {
        return DeathType == PlayerDeathType.None;
    }

    public bool TryEndRun()
    {
        return TryEndRun(PlayerDeathType.Wounds, null);
    }

    /// <summary>
    /// Ends the run when the player cannot go on: the death is the pending one if set, else
    /// a_deathType. a_callback is called and the dungeon ends, which leads to the end of the run.
    /// Returns false, doing nothing, while the player can go on.
    /// </summary>
    public bool TryEndRun(PlayerDeathType a_deathType, Action a_callback)
    {
        if (CanContinueRun())
        {
            return false;
        }

        m_deathType = m_pendingDeath != PlayerDeathType.None ? m_pendingDeath : a_deathType;
        Debug.Log("Run ended: " + m_deathType);

        if (a_callback != null)
        {
            a_callback();
        }

        Challenge.Instance.Dungeon.EndDungeon();
        return true;
    }

    /// <summary>
    /// In combat every stat but health and maximum health keeps its changes in a queue, applied by
    /// ApplyQueuedStats once the combat is over; out of combat changes apply at once.
    /// </summary>
    public void SetStatsCombatMode(bool a_combat)
    {
        // A death in combat stays one once the combat is over.
        if (!a_combat)
        {
            m_pendingDeath = DeathType;
        }
        m_combatMode = a_combat;
        StatMode mode = a_combat ? StatMode.Queue : StatMode.Instant;
        m_gold.SetMode(mode);
        m_food.SetMode(mode);
        m_fame.SetMode(mode);
        m_points.SetMode(mode);
        m_poison.SetMode(mode);
        m_poisonCounter.SetMode(mode);
    }

    /// <summary>
    /// Applies the changes queued in combat, one stat after another, then calls a_callback.
    /// </summary>
    public void ApplyQueuedStats(Action a_callback)
    {
        m_gold.ApplyQueue(() =>
            m_food.ApplyQueue(() =>
                m_fame.ApplyQueue(() =>
                    m_points.ApplyQueue(() =>
                        m_poison.ApplyQueue(() =>
                            m_poisonCounter.ApplyQueue(a_callback))))));
    }

    /// <summary>
    /// At the end of a fight, each equipped card takes the uses its ability made in it off its
    /// artifact uses; uses that never run out, or that start full each combat, stay as they are.
    /// </summary>
    public void CacheAbilityUse()
    {
        foreach (EquipmentCard card in m_inventoryData.EquippedCards)
        {
            card.OnEquip();
            if (card.Ability != null && card.ArtifactQuantity > 0 && !card.ArtifactQuantityAppliesPerCombat)
            {
                card.ArtifactQuantity = Mathf.Max(0, card.ArtifactQuantity - card.Ability.Uses);
            }
        }
    }

    public PlayerDefenceStat GetDefenceStat(DefenceType a_defenceType)
    {
        return m_defence[a_defenceType];
    }
    /// <summary>
    /// The run's state of the player, for the save of a run in progress.
    /// </summary>
    public PlayerData Save()
    {
        PlayerData data = new PlayerData();
        data.Health = m_health.Get();
        data.MaxHealth = (float)m_maxHealth.Get();
        data.Gold = m_gold.Get();
        data.Food = m_food.Get();
        data.Fame = m_fame.Get();
        data.Points = m_points.Get();
        data.Poison = m_poison.Get();
        data.PoisonCounter = m_poisonCounter.Get();
        data.PoisonStepsPerStack = m_poisonStepsPerStack.Value;
        data.PoisonDamagePercent = m_poisonDamagePercent.Value;
        data.PoisonFoodHealingModifier = m_poisonFoodHealingModifier.Value;
        data.DiceCount = m_diceCount;
        data.DiceRerolls = m_diceRerolls;
        data.ApprenticeCombat = m_apprenticeCombat;
        data.RunScore = new ScoreData(m_runScore);
        return data;
    }

    /// <summary>
    /// Takes up a run in progress where Save left it. The run has not ended.
    /// </summary>
    public void Load(PlayerData a_data)
    {
        m_maxHealth.Init(new ModifiableFloat(a_data.MaxHealth));
        m_health.Init(a_data.Health);
        m_gold.Init(a_data.Gold);
        m_food.Init(a_data.Food);
        m_fame.Init(a_data.Fame);
        m_points.Init(a_data.Points);
        m_poison.Init(a_data.Poison);
        m_poisonCounter.Init(a_data.PoisonCounter);
        m_poisonStepsPerStack = new ModifiableFloat(a_data.PoisonStepsPerStack);
        m_poisonDamagePercent = new ModifiableFloat(a_data.PoisonDamagePercent);
        m_poisonFoodHealingModifier = new ModifiableFloat(a_data.PoisonFoodHealingModifier);
        m_diceCount = a_data.DiceCount;
        m_diceRerolls = a_data.DiceRerolls;
        m_apprenticeCombat = a_data.ApprenticeCombat;
        m_runScore = new ScoreData(a_data.RunScore);
        m_pendingDeath = PlayerDeathType.None;
        m_deathType = PlayerDeathType.None;
    }
    #endregion

    #region Food and poison
    /// <summary>
    /// Uses up one food. With none left the player starves instead: health falls by the
    /// challenge's starving amount. Each food used is a step's travel for the poison too.
    /// </summary>
    public void UseFuel()
    {
        int food = m_food.Get();
        if (food > 0)
        {
            m_food.Set(food - 1);
        }
        else
        {
            if (OnStarve != null)
            {
                OnStarve();
            }

            m_health.Set(m_health.Get() + Challenge.Instance.HealthFromStarving, a =>
            {
                EventManager.Trigger<SimpleEventOnModifyHealthFromStarving>(a, null);
            }, null);
        }

        StepPoison();
    }

    /// <summary>
    /// The player eats what UseFuel took: health rises by the challenge's eating amount, less
    /// while poisoned. a_callback is called once the health change is done.
    /// </summary>
    public void Eat(Action a_callback)
    {
        float healing = Challenge.Instance.HealthFromEating;
        if (IsPoisoned)
        {
            healing *= m_poisonFoodHealingModifier.Value;
        }

        m_health.Set(m_health.Get() + healing, a =>
        {
            EventManager.Trigger<SimpleEventOnModifyHealthFromEating>(a, b =>
            {
                if (a_callback != null)
                {
                    a_callback();
                }
            });
        }, null);
    }

    public void AddPoisonStacks(int a_stacks)
    {
        if (a_stacks <= 0)
        {
            return;
        }

        m_poison.Set(m_poison.Get() + a_stacks);
        TriggerPoisonRefresh();
    }

    /// <summary>
    /// Tells the poison's watchers that the poison or its rules changed, after any stacks now due
    /// have taken their toll.
    /// </summary>
    public void TriggerPoisonRefresh()
    {
        ApplyDuePoison();

        if (OnPoison != null)
        {
            OnPoison();
        }
    }

    private void StepPoison()
    {
        if (!IsPoisoned)
        {
            return;
        }

        m_poisonCounter.Set(m_poisonCounter.Get() + 1, a =>
        {
            EventManager.Trigger<SimpleEventOnReducePoisonSteps>(Agent.Null, b => ApplyDuePoison());
        }, null);
    }

    /// <summary>
    /// Each full count of steps per stack takes one stack of poison, and each stack takes the
    /// poison's share of the player's health as it stands after the stacks before it.
    /// </summary>
    private void ApplyDuePoison()
    {
        int stepsPerStack = Mathf.Max(1, PoisonStepsPerStack_Value);
        int counter = m_poisonCounter.Get();
        int poison = m_poison.Get();
        int stacks = Mathf.Min(poison, counter / stepsPerStack);
        if (stacks <= 0)
        {
            return;
        }

        m_poisonCounter.Set(counter - stacks * stepsPerStack);
        m_poison.Set(poison - stacks);

        float health = m_health.Get();
        for (int i = 0; i < stacks; i++)
        {
            health -= health * m_poisonDamagePercent.Value;
        }
        m_health.Set(health, a =>
        {
            EventManager.Trigger<SimpleEventOnModifyHealthFromPoison>(a, null);
        }, null);
    }
    #endregion

    #region Score
    /// <summary>
    /// Starts the run's score for a_challengeCard, with the companion that goes along.
    /// </summary>
    public void InitScore(ChallengeCard a_challengeCard, CompanionCard a_companionCard)
    {
        m_runScore = new ScoreData();
        m_runScore.ChallengeCard = a_challengeCard.CardData.Id;
        if (a_companionCard != null)
        {
            m_runScore.Companion = a_companionCard.CardData.Id;
            m_runScore.CompanionType = (int)a_companionCard.CompanionTypeMask;
        }
    }

    /// <summary>
    /// Scores a_score points in a_category for a_id: the points stat rises, put down to a
    /// ScoreSource, and with a_addToRunScore the points count in the run's score. a_callback is
    /// called once the points are in.
    /// </summary>
    public void AddScore(ScoreCategoryEnum a_category, string a_id, int a_score, bool a_addToRunScore, IStatModSource a_source, Action a_callback)
    {
        if (a_addToRunScore)
        {
            m_runScore.Entries.Add(new ScoreData.Entry { Category = a_category, Id = a_id, Value = a_score });
        }

        m_points.Set(m_points.Get() + a_score, a =>
        {
            if (a_callback != null)
            {
                a_callback();
            }
        }, new ScoreSource(a_category, a_source));
    }
    #endregion

    #region Combat
    public AssetBundleLoadAssetOperation LoadPlayerControllerAsync()
    {
        return AssetBundleManager.Instance.LoadAssetAsync<GameObject>(m_playerControllerPrefab);
    }

    public void InstantiatePlayerCamera()
    {
        Instantiate(m_playerCameraPrefab);
    }

    /// <summary>
    /// Makes the player's controller at the loaded level's player spawn, wearing and using what the
    /// player has.
    /// </summary>
    public void InstantiatePlayerController(PlayerController a_prefab)
    {
        Transform spawn = LevelManager.Instance.CurrentLevel.PlayerSpawn;
        m_playerController = Instantiate(a_prefab, spawn.position, spawn.rotation);
        m_playerController.Inventory.Init(m_inventoryData);
        m_playerController.Utilities.Init(m_utilitiesData);
    }
    #endregion

    /// <summary>
    /// The stats at the start of a run of a_challenge, or at nothing (all zero) without one.
    /// </summary>
    private void InitStats(Challenge a_challenge)
    {
        bool hasChallenge = a_challenge != null;
        m_maxHealth.Init(new ModifiableFloat(hasChallenge ? a_challenge.StartingMaxHealth : 0f));
        m_health.Init(hasChallenge ? a_challenge.StartingHealth : 0f);
        m_food.Init(hasChallenge ? a_challenge.StartingFood : 0);
        m_gold.Init(hasChallenge ? a_challenge.StartingGold : 0);
        m_fame.Init(hasChallenge ? a_challenge.StartingFame : 0);
        m_points.Init(0);
        m_poison.Init(0);
        m_poisonCounter.Init(0);
        foreach (PlayerDefenceStat defence in m_defence.Values)
        {
            defence.Init(new ModifiableFloat(0f));
        }

        PoisonData poisonData = hasChallenge ? a_challenge.ChallengePoisonData : null;
        m_poisonStepsPerStack = new ModifiableFloat(poisonData != null ? poisonData.PoisonStepsPerStack : 0f);
        m_poisonDamagePercent = new ModifiableFloat(poisonData != null ? poisonData.PoisonDamagePercent : 0f);
        m_poisonFoodHealingModifier = new ModifiableFloat(poisonData != null ? poisonData.PoisonFoodHealingModifier : 0f);

        m_diceCount = hasChallenge ? a_challenge.PlayerStartingDice : 0;
        m_diceRerolls = 0;
    }
}
