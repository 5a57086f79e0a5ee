/*
 * Runs one combat encounter as a graph task, from setup until the game returns to the map. Setup
 * records the task as the running one, brings the player's companion in, fires the pre-combat
 * events, builds the encounter data, prepares each objective and then switches to the level-in
 * game state. That state pulls the scene, faction, quest prefab and level setup through static
 * hooks subscribed in PrepareCombat, and each handler unsubscribes itself once called. When the
 * encounter completes or fails, the task records the outcome, moves to the level-out state, runs
 * the cleanup and stats steps, then chains the post-combat events before ending. Most waits are
 * bool flags polled each frame until an event callback clears them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fentera;
using Action = System.Action;
using Fentera.EnvironmentalStates;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The task reports the Combat keyword and exposes its objectives as card holders.
/// </summary>
[Name("Combat")]
public class CombatTask : ObservableTask, IKeywordOwner, ICardHolderProxy
{
    #region NestedTypes
    
    /// <summary>
    /// Pre-combat event handlers receive this through a CombatDataAgent. The agent is set back to
    /// null once both pre-combat events have finished.
    /// </summary>
    public class CombatData
    {
        public bool AutoUseCompanion;
    }

    public delegate IEnumerator CombatDelegate(CombatTask a_combatTask);
    #endregion NestedTypes

    #region PublicFields
    
    /// <summary>
    /// Set to true when the encounter completes and to false when it fails. The task itself always
    /// ends with EndAction(true), so the graph learns the result from this variable.
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_successVar = new BBParameter<bool>();
    
    /// <summary>
    /// Each objective is copied into the encounter data, prepared one at a time in list order, told
    /// when combat exits and given an end sequence after post-combat.
    /// </summary>
    [SerializeField, HideInInspector, IncludeParseVariables]
    public List<CombatObjective> m_objectives = new List<CombatObjective>();
    
    /// <summary>
    /// Legacy direct scene reference. TargetSceneResult uses it only when neither blackboard link
    /// resolves to a scene.
    /// </summary>
    [SerializeField, HideInInspector]
    public SceneLink m_scene = new SceneLink();
    
    /// <summary>
    /// Checked first in TargetSceneResult, so it overrides the scene set link and both legacy
    /// fields.
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<SceneLink> m_sceneLink = new BBParameter<SceneLink>();
    
    /// <summary>
    /// Legacy scene set. TargetSceneResult uses it last, picking a random scene from it.
    /// </summary>
    [SerializeField, HideInInspector]
    public SceneSetLink m_sceneSet = new SceneSetLink();
    
    [SerializeField, HideInInspector]
    public BBParameter<SceneSetLink> m_sceneSetLink = new BBParameter<SceneSetLink>();
    
    /// <summary>
    /// If set to a non-default value, this type wins over the challenge's type and the scene's own
    /// type in GetSceneData.
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<EnvironmentStateType> m_environmentStateType;
    
    /// <summary>
    /// Only consulted when the task, the challenge and the chosen scene all leave the environment
    /// type at its default.
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_environmentStateRandom;
    
    /// <summary>
    /// Handed to the level-in state by GetEnvironmentFaction. Validate reports an error if it is
    /// Corrupted.
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<EnvironmentStateFaction> m_environmentStateFaction;
    
    /// <summary>
    /// Loaded asynchronously when the level-in state asks for it through GetQuestPrefab.
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<LevelPropAssetBundleLink> m_questPrefab;
    
    [SerializeField, HideInInspector]
    public bool m_isStairCombatEncounter;
    
    [SerializeField, HideInInspector]
    public UIDialogue m_tutorialUIDialoguePrefab;
    
    /// <summary>
    /// Copied into the encounter data. The editor summary shows a timer when this is bound to the
    /// blackboard or its value is above zero.
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<float> m_duration;
    
    /// <summary>
    /// Defaults to true, so the companion is activated automatically unless it is already among the
    /// friendly cards.
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_autoUseCompanion = new BBParameter<bool>(true);
    
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_suppressCompanionVoice = new BBParameter<bool>();
    
    [SerializeField, HideInInspector]
    public BBParameter<int> m_companionVoiceIndex = new BBParameter<int>();
    
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_showTutorialHints = new BBParameter<bool>(false);
    
    [SerializeField, HideInInspector, IncludeParseVariables]
    public VariableString m_timerText = new VariableString();
    
    /// <summary>
    /// Written from the encounter's TimeElapsed when combat exits.
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<float> m_timeElapsed = new BBParameter<float>();
    
    [SerializeField, HideInInspector]
    public BBParameter<CombatEncounter.ObjectiveRequirementType> m_objectiveRequirement = new BBParameter<CombatEncounter.ObjectiveRequirementType>();
    
    /// <summary>
    /// Applied in OnCleanup, outside dev runs only. It either sets the specific caravan state or
    /// advances to the next one in the cycle.
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_changeCaravanEnvironmentPostCombat;
    
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_chooseSpecificCaravanEnvironment;
    
    [SerializeField, HideInInspector]
    public BBParameter<EnvironmentStateCaravanType> m_postCombatCaravanEnvironment;
    
    #endregion

    #region PrivateFields
    
    /// <summary>
    /// Set at the start of Setup and cleared in OnStop or on a game static reset. Starting another
    /// task's Setup overwrites it.
    /// </summary>
    private static CombatTask m_runningTask;

    /// <summary>
    /// Built in PrepareCombat and handed to the encounter descriptor in InitLevel.
    /// </summary>
    private CombatEncounter.Data m_combatData;
    
    private EnvironmentStateType m_randomlyChosenEnvironmentStateType;
    
    /// <summary>
    /// Each of these flags is set before its chain starts and is cleared by the chain's final
    /// callback. A coroutine polls it once per frame.
    /// </summary>
    private bool m_waitingOnCompanion;
    private bool m_waitingOnPreCombat;
    private bool m_preparingCombatObjectives;
    private bool m_legacySettingsFoldout;
    #endregion

    #region Properties
    public static CombatTask RunningTask
    {
        get { return m_runningTask; }
    }
    protected override bool YieldOnCamera
    {
        get { return false; }
    }
    public List<CombatObjective> Objectives
    {
        get { return m_objectives; }
    }
    public Scene Scene
    {
        get { return m_scene.Resolve(); }
    }
    public SceneSet SceneSet
    {
        get { return m_sceneSet.Resolve(); }
    }
    public SceneLink SceneLink
    {
        get { return m_sceneLink; }
    }
    public SceneSetLink SceneSetLink
    {
        get { return m_sceneSetLink; }
    }
    protected override Menu Menu
    {
        get { return null; }
    }
    /// <summary>
    /// Builds the editor node label. Each non-empty section is appended on its own line, so with
    /// every section empty the label is just "Combat".
    /// </summary>
    protected override string info
    {
        get
        {
            string str = "Combat";
            var sceneInfo = this.SceneInfo;
            if (!string.IsNullOrEmpty(sceneInfo))
                str = str + "\n" + sceneInfo;
            var questInfo = this.QuestInfo;
            if (!string.IsNullOrEmpty(questInfo))
                str = str + "\n" + questInfo;
            var objectiveInfo = this.ObjectiveInfo;
            if (!string.IsNullOrEmpty(objectiveInfo))
                str = str + "\n" + objectiveInfo;
            var timerInfo = this.TimerInfo;
            if (!string.IsNullOrEmpty(timerInfo))
                str = str + "\n" + timerInfo;
            var envInfo = this.ChangeEnvironmentInfo;
            if (!string.IsNullOrEmpty(envInfo))
                str = str + "\n" + envInfo;
            return str;
        }
    }
    /// <summary>
    /// A bound or set scene link takes priority over a scene set link. The legacy fields are
    /// described only when neither link is in use.
    /// </summary>
    private string SceneInfo
    {
        get
        {
            if (this.UsingSceneLink)
                return string.Format("{0}\n({1}, {2})", m_sceneLink, m_environmentStateType, m_environmentStateFaction);
            if (this.UsingSceneSetLink)
                return string.Format("{0}\n({1})", m_sceneSetLink, m_environmentStateFaction);
            return this.LegacySceneInfo;
        }
    }
    /// <summary>
    /// For example, with no legacy scene set, an environment type T and faction F, this gives "(T)
    /// (F)".
    /// </summary>
    private string LegacySceneInfo
    {
        get
        {
            string str = string.Empty;
            if (this.SceneSet != null)
                str = str + "(" + this.SceneSet.name + ")\n";
            else
                str = str + "(" + m_environmentStateType.ToString() + ")";
            return str + " (" + m_environmentStateFaction.ToString() + ")";
        }
    }
    /// <summary>
    /// Every layer is checked before the name is read: the parameter, its null and none states, and
    /// the link's own IsNull.
    /// </summary>
    private string QuestInfo
    {
        get
        {
            if (m_questPrefab != null && !m_questPrefab.isNull && (!m_questPrefab.isNone && !m_questPrefab.value.IsNull))
                return ("<b>Quest Prefab:</b> " + m_questPrefab.value.Name);
            return string.Empty;
        }
    }
    private string ObjectiveInfo
    {
        get
        {
            if (m_objectives.Count > 0)
            {
                string str = "<i><b>Objectives</b>\n:";
                foreach (CombatObjective combatObjective in m_objectives)
                {
                    if (combatObjective != null)
                        str = str + combatObjective.Summary + "\n";
                }
                return (str + "</i>");
            }
            return string.Empty;
        }
    }
    /// <summary>
    /// A blackboard-bound duration shows the timer even when its value at edit time is zero. The
    /// preview of the timer text is added in italics when it is non-empty.
    /// </summary>
    private string TimerInfo
    {
        get
        {
            if (m_duration.useBlackboard || (double)m_duration.value > 0.0)
            {
                var str = "<b>Timer:</b> " + m_duration;
                var preview = m_timerText.GetPreview(this.StringLibrary);
                if (!string.IsNullOrEmpty(preview))
                    str += string.Format("<i>({0})</i>", preview);
                return str;
            }
            return string.Empty;
        }
    }
    private string ChangeEnvironmentInfo
    {
        get
        {
            // The leading newline puts a blank line before this section in the label.
            if (m_changeCaravanEnvironmentPostCombat.value)
                return "\nChange Post Combat Environment state to " + (m_chooseSpecificCaravanEnvironment.value ? m_postCombatCaravanEnvironment.value.ToString() : "Next in cycle");
            return string.Empty;
        }
    }
    /// <summary>
    /// This counts as in use whenever the link is bound to the blackboard, even if the variable is
    /// still empty.
    /// </summary>
    private bool UsingSceneLink
    {
        get
        {
            return m_sceneLink.useBlackboard || (m_sceneLink.value != (AssetLink)null && !m_sceneLink.value.IsNull);
        }
    }
    private bool UsingSceneSetLink
    {
        get
        {
            // Uses the same test as UsingSceneLink, applied to the scene set link.
            return m_sceneSetLink.useBlackboard || (m_sceneSetLink.value != (AssetLink)null && !m_sceneSetLink.value.IsNull);
        }
    }
    /// <summary>
    /// Returns null when the owning system is not an IStringLibraryOwner. That null is then passed
    /// into the encounter data and the timer preview.
    /// </summary>
    private StringLibrary StringLibrary
    {
        get
        {
            var stringLibraryOwner = this.ownerSystem as IStringLibraryOwner;
            if (stringLibraryOwner == null)
                return null;
            return stringLibraryOwner.StringLibrary;
        }
    }
    public override ICameraProperties Camera
    {
        get
        {
            return CardCamera.Instance.MapCamera;
        }
    }
    #endregion Properties
    
    #region Implementation
    public CombatTask() { }
    /// <summary>
    /// Tries the sources in priority order: scene link, scene set link, legacy scene, legacy scene
    /// set. A link that resolves to null, or a set that gives no scene, falls through to the next
    /// source. Sets pick a scene with GetRandomScene, so repeated reads may differ. Returns null
    /// when nothing resolves.
    /// </summary>
    public SceneResult TargetSceneResult
    {
        get
        {
            if (m_sceneLink.value != (AssetLink)null)
            {
                var scene = m_sceneLink.value.Resolve();
                if (scene != null)
                    return new SceneResult
                    {
                        Scene = scene
                    };
            }
            if (m_sceneSetLink.value != (AssetLink)null)
            {
                var sceneSet = m_sceneSetLink.value.Resolve();
                if (sceneSet != null)
                {
                    var randomScene = sceneSet.GetRandomScene();
                    if (randomScene != null)
                        return randomScene;
                }
            }
            if (this.Scene != null)
                return new SceneResult
                {
                    Scene = this.Scene
                };
            if (this.SceneSet != null)
                return this.SceneSet.GetRandomScene();
            return null;
        }
    }
    /// <summary>
    /// Registered in Setup so that a game-wide static reset drops the reference to this task.
    /// </summary>
    private static void StaticReset()
    {
        m_runningTask = null;
    }
    /// <summary>
    /// Clears the running task and removes the reset hook that Setup added, so a stopped task
    /// leaves neither behind.
    /// </summary>
    protected override void OnStop()
    {
        m_runningTask = null;
        Game.OnStaticReset -= StaticReset;
        base.OnStop();
    }
    /// <summary>
    /// The order matters. The companion must settle before the pre-combat events, and the encounter
    /// data must exist before objectives prepare. The level-in hooks are subscribed in
    /// PrepareCombat, so the level-in state is entered only after they exist.
    /// </summary>
    protected override IEnumerator Setup()
    {
        CombatTask.m_runningTask = this;
        Game.OnStaticReset += StaticReset;
        this.HandleCompanion();
        while (this.m_waitingOnCompanion)
            yield return null;
        yield return StartCoroutine(PreCombat());
        PrepareCombat();
        yield return StartCoroutine(PrepareCombatObjectives());
        // If the player's artifact card has no uses left, a voice line is played before combat
        // starts.
        Artifact.Data artifactData = Player.Instance.InventoryData.Artifact;
        if (artifactData != null && artifactData.Card != null && artifactData.Card.ArtifactQuantity == 0)
            Voice.Instance.PostTrigger(Voice.Trigger.ArtifactExhausted);
        yield return StartCoroutine(base.Setup());
        Game.Instance.SetActiveGameState<GameState_Level_In>();
    }
    /// <summary>
    /// With a companion and auto-use on, a companion not yet among the friendly cards gets an
    /// enter-combat event and is then activated. In every other case with a companion, it goes
    /// through HandleExistingCompanion. With no companion, the wait ends immediately.
    /// </summary>
    private void HandleCompanion()
    {
        // Raised before any event fires, because a callback can clear it synchronously before the
        // polling loop in Setup begins.
        this.m_waitingOnCompanion = true;
        var companionCard = Player.Instance.CompanionCard;
        if (companionCard != null)
        {
            if (this.m_autoUseCompanion)
            {
                if (!DeckManager.Instance.FriendlyContainer.Cards.ContainsRef(companionCard))
                {
                    CardAgent agent = EventManager.GetAgent<CardAgent>();
                    agent.Set(companionCard);
                    // The callback reads the card back from the agent, so event handlers may
                    // replace it or clear it before activation.
                    EventManager.Trigger<CardEventCompanionEnterCombat>(Agent.Make(agent), c => this.AutoAddCompanion(agent.Get()));
                }
                else
                {
                    this.HandleExistingCompanion(companionCard);
                }
            }
            else
            {
                this.HandleExistingCompanion(companionCard);
            }
        }
        else
        {
            this.AddCompanionComplete();
        }
    }
    /// <summary>
    /// A companion already among the friendly cards gets the enter-combat event, and
    /// ReturnCompanion then decides what to do. Otherwise nothing needs to happen.
    /// </summary>
    private void HandleExistingCompanion(CompanionCard a_card)
    {
        if (DeckManager.Instance.FriendlyContainer.Cards.ContainsRef(a_card))
        {
            CardAgent agent = EventManager.GetAgent<CardAgent>();
            agent.Set(a_card);
            EventManager.Trigger<CardEventCompanionEnterCombat>(Agent.Make(agent), c => this.ReturnCompanion(agent.Get()));
        }
        else
        {
            this.AddCompanionComplete();
        }
    }
    /// <summary>
    /// A null card means a handler cleared the agent, so activation is skipped. Otherwise the wait
    /// ends in CompanionActivated, which runs after activation.
    /// </summary>
    private void AutoAddCompanion(Card a_compaionCard)
    {
        if (a_compaionCard != null)
            Card.Activate(a_compaionCard, CardProcessor.GetOwner<ITaskSystem>(this.ownerSystem), this.CompanionActivated);
        else
            this.AddCompanionComplete();
    }
    /// <summary>
    /// When handlers cleared the agent and the companion is still among the friendly cards, it is
    /// dealt back to the companion hand before the wait ends.
    /// </summary>
    private void ReturnCompanion(Card a_companionCard)
    {
        if (a_companionCard == null)
        {
            CompanionCard companionCard = Player.Instance.CompanionCard;
            if (companionCard != null && DeckManager.Instance.FriendlyContainer.Cards.ContainsRef(companionCard))
                Card.Deal(companionCard, DeckManager.Instance.PlayerCompanionHand.Container, (c, cc) => this.AddCompanionComplete());
            else
                this.AddCompanionComplete();
        }
        else
        {
            this.AddCompanionComplete();
        }
    }
    private void AddCompanionComplete()
    {
        this.m_waitingOnCompanion = false;
    }
    private void CompanionActivated(Card a_card)
    {
        this.m_waitingOnCompanion = false;
    }
    /// <summary>
    /// Fires CardEventPreCombat and then SimpleEventPreCombat, sharing one agent. The second event
    /// starts only from the first one's callback.
    /// </summary>
    private IEnumerator PreCombat()
    {
        this.m_waitingOnPreCombat = true;
        this.PreCombat1();
        while (this.m_waitingOnPreCombat)
            yield return null;
    }
    private void PreCombat1()
    {
        CombatData data = new CombatData
        {
            AutoUseCompanion = this.m_autoUseCompanion.value
        };
        CombatDataAgent agent = EventManager.GetAgent<CombatDataAgent>();
        agent.Set(data);
        EventManager.Trigger<CardEventPreCombat>(Agent.Make(agent), a => this.PreCombat2(agent));
    }
    private void PreCombat2(CombatDataAgent a_combatDataAgent)
    {
        EventManager.Trigger<SimpleEventPreCombat>(Agent.Make(a_combatDataAgent), a => this.PreCombatComplete(a_combatDataAgent));
    }
    private void PreCombatComplete(CombatDataAgent a_combatDataAgent)
    {
        a_combatDataAgent.Set(null);
        this.m_waitingOnPreCombat = false;
    }
    /// <summary>
    /// Removes every static hook so the game states do not keep calling into a disposed task.
    /// </summary>
    public override void Dispose()
    {
        this.ClearAllEvents();
        base.Dispose();
    }
    /// <summary>
    /// The objective requirement is assigned inside the loop, so with no objectives the data keeps
    /// its default requirement.
    /// </summary>
    private void PrepareCombat()
    {
        this.m_combatData = new CombatEncounter.Data();
        foreach (CombatObjective combatObjective in this.m_objectives)
        {
            this.m_combatData.ObjectiveRequirement = (CombatEncounter.ObjectiveRequirementType) m_objectiveRequirement;
            this.m_combatData.Objectives.Add(combatObjective);
            // Binds the objective's blackboard parameters to this task's blackboards before the
            // encounter uses it.
            combatObjective.UpdateBBFields(this.blackboard, this.nestedBlackboards);
        }
        // Runs before the spawner cards are copied into the encounter data.
        this.ValidateSpawnerCards();
        foreach (SpawnerCard combatSpawnerCard in Encounter.CombatSpawnerCards)
            this.m_combatData.SpawnerCards.Add(combatSpawnerCard);
        // The fight's AI load while the level does; the level pool waits for them (InitLevel).
        foreach (AISpawner spawner in this.m_combatData.EnemySpawners.Concat(this.m_combatData.FriendlySpawners))
            spawner.Preload();
        this.m_combatData.Duration = m_duration;
        this.m_combatData.ShowTutorialHints = m_showTutorialHints;
        Encounter.Instance.IsStairCombatEncounter = this.m_isStairCombatEncounter;
        this.m_combatData.TutorialUIDialoguePrefab = this.m_tutorialUIDialoguePrefab;
        this.m_combatData.SuppressCompanionVoice = m_suppressCompanionVoice;
        this.m_combatData.CompanionVoiceIndex = m_companionVoiceIndex;
        this.m_combatData.TimerText = this.m_timerText;
        this.m_combatData.StringLibrary = this.StringLibrary;
        // Moves every card in the companion hand out of action for the fight, repeating while the
        // hand is non-empty. OnLevelOutTransitionComplete moves them back.
        DeckManager instance = DeckManager.Instance;
        CardContainer container = instance.PlayerCompanionHand.Container;
        while (container.Cards.Count > 0)
            Card.Deal(container, instance.PlayerOutOfActionContainer);
        // The level-in state calls these hooks. Every handler except OnCleanup's counterpart
        // removes itself when called, and ClearAllEvents removes any that remain.
        GameState_Level_In.GetSceneData += this.GetSceneData;
        GameState_Level_In.GetEnvironmentFaction += this.GetEnvironmentFaction;
        GameState_Level_In.LoadQuestPrefab += this.GetQuestPrefab;
        GameState_Level_In.InitLevel += this.InitLevel;
        GameState_Level_In.OnStartupComplete += this.OnLevelInStartUpComplete;
    }
    /// <summary>
    /// One-shot handler. The environment type comes from the first non-default source: the task,
    /// then the challenge, then the chosen scene. If all three are default, the random flag is
    /// passed on. For example, a task left at default inside a challenge with a type uses the
    /// challenge's type.
    /// </summary>
    private CombatEncounter.SceneData GetSceneData()
    {
        GameState_Level_In.GetSceneData -= this.GetSceneData;
        var sceneData = new CombatEncounter.SceneData();
        var targetSceneResult = this.TargetSceneResult;
        sceneData.Scene = targetSceneResult.Scene;
        if (m_environmentStateType.value != new EnvironmentStateType())
        {
            sceneData.EnvironmentStateType = m_environmentStateType.value;
        }
        else if (Challenge.Instance.EnvironmentStateType != new EnvironmentStateType())
        {
            sceneData.EnvironmentStateType = Challenge.Instance.EnvironmentStateType;
        }
        else if (targetSceneResult.Type != new EnvironmentStateType())
        {
            sceneData.EnvironmentStateType = targetSceneResult.Type;
        }
        else if (m_environmentStateRandom.value)
        {
            sceneData.RandomEnvironmentStateType = true;
        }
        return sceneData;
    }
    /// <summary>
    /// Caps each team at four spawner cards, counting only Player and Enemy teams. It scans from
    /// the end for a card that is not a companion (player side) or not a boss (enemy side),
    /// discards it, and repeats. For example, six player cards whose last two are not companions
    /// lose index 5 and then index 4.
    /// </summary>
    private void ValidateSpawnerCards()
    {
        var playerCards = new List<SpawnerCard>();
        var enemyCards = new List<SpawnerCard>();
        foreach (var combatSpawnerCard in Encounter.CombatSpawnerCards)
        {
            if (combatSpawnerCard.Team == TeamType.Player)
                playerCards.Add(combatSpawnerCard);
            else if (combatSpawnerCard.Team == TeamType.Enemy)
                enemyCards.Add(combatSpawnerCard);
        }
        while (playerCards.Count > 4)
        {
            var found = false;
            for (var index = playerCards.Count - 1; index >= 0; --index)
            {
                var card = playerCards[index];
                if (!(card is CompanionCard))
                {
                    Card.Discard(card);
                    playerCards.RemoveAt(index);
                    found = true;
                    break;
                }
            }
            // When every remaining card is protected, one is dropped from the local count without
            // being discarded, so the loop ends while the protected cards stay.
            if (!found)
                playerCards.RemoveAt(0);
        }
        while (enemyCards.Count > 4)
        {
            var found = false;
            for (var index = enemyCards.Count - 1; index >= 0; --index)
            {
                var card = enemyCards[index];
                if (!card.PrimaryAIRef.Boss)
                {
                    Card.Discard(card);
                    enemyCards.RemoveAt(index);
                    found = true;
                    break;
                }
            }
            if (!found)
                enemyCards.RemoveAt(0);
        }
    }
    /// <summary>
    /// Removes every hook this task may have added. It can be called more than once.
    /// </summary>
    private void ClearAllEvents()
    {
        GameState_Level_In.GetEnvironmentFaction -= this.GetEnvironmentFaction;
        GameState_Level_In.LoadQuestPrefab -= this.GetQuestPrefab;
        GameState_Level_In.InitLevel -= this.InitLevel;
        GameState_Level_In.OnStartupComplete -= this.OnLevelInStartUpComplete;
        GameState_Level_In.GetSceneData -= this.GetSceneData;
        GameState_Level_Out.OnCleanup -= this.OnCleanup;
        GameState_Level_Out.OnComplete -= this.OnLevelOutTransitionComplete;
        // The card table manager is checked first because it may already be gone when this runs.
        if(CardTableManager.Instance)
        {
            var cardTableManager = CardTableManager.Instance;
            cardTableManager.OnReturnToMap -= this.DoOnReturnToMap;
        }
    }
    /// <summary>
    /// Starts the chain at index 0 and waits until it reaches the end. With no objectives, the flag
    /// is cleared before the first poll.
    /// </summary>
    private IEnumerator PrepareCombatObjectives()
    {
        this.m_preparingCombatObjectives = true;
        this.PrepareCombatObjectives(0);
        while (this.m_preparingCombatObjectives)
            yield return null;
    }
    private void PrepareCombatObjectives(int a_objectiveIndex)
    {
        if (a_objectiveIndex < this.m_objectives.Count)
        {
            var combatObjective = this.m_objectives[a_objectiveIndex];
            // Each objective's Prepare must invoke its callback, or the next objective never
            // starts and Setup keeps waiting.
            combatObjective.Prepare(() => this.PrepareCombatObjectives(a_objectiveIndex + 1));
        }
        else
        {
            this.m_preparingCombatObjectives = false;
        }
    }
    private EnvironmentStateFaction GetEnvironmentFaction()
    {
        GameState_Level_In.GetEnvironmentFaction -= this.GetEnvironmentFaction;
        return m_environmentStateFaction;
    }
    /// <summary>
    /// One-shot handler. Returns null when there is no quest prefab link. Otherwise it returns the
    /// asynchronous load operation.
    /// </summary>
    private AssetBundleLoadAssetOperation GetQuestPrefab()
    {
        GameState_Level_In.LoadQuestPrefab -= this.GetQuestPrefab;
        if (m_questPrefab != null && m_questPrefab.value != null)
            return m_questPrefab.value.ResolveAsync();
        return null;
    }
    /// <summary>
    /// The level-in callback passes through instantiation and then LevelPool.CacheAndBuild, so the
    /// level state continues only after both finish. The outcome hooks are subscribed here, before
    /// combat begins.
    /// </summary>
    private void InitLevel(Action a_callback)
    {
        CombatEncounterDescriptor.Create();
        CombatEncounterDescriptor.Instance.CombatEncounterData = this.m_combatData;
        CombatEncounterDescriptor.Instance.InstantiateCombatEncounter(() => this.OnCombatEncounterInstantiated(a_callback));
        CombatEncounter.OnComplete += this.OnCombatComplete;
        CombatEncounter.OnFailed += this.OnCombatFailed;
        GameState_Level_In.InitLevel -= this.InitLevel;
    }
    private void OnCombatEncounterInstantiated(Action a_callback)
    {
        // Creates a pool object when no LevelPool instance exists yet, so CacheAndBuild always has
        // one to run on.
        if (LevelPool.Instance == null)
        {
            GameObject gameObject = new GameObject("Level Pool");
            gameObject.AddComponent<LevelPool>();
        }
        StartCoroutine(LevelPool.Instance.CacheAndBuild(a_callback, false));
    }
    /// <summary>
    /// Stats must be initialised and attached before Begin so the whole fight is recorded.
    /// </summary>
    private void OnLevelInStartUpComplete()
    {
        GameState_Level_In.OnStartupComplete -= this.OnLevelInStartUpComplete;
        CombatStats.Instance.Init();
        CombatStats.Instance.Attach();
        EquipmentStats.Instance.Attach();
        CombatEncounter.Instance.Begin();
    }
    private void OnCombatComplete(CombatEncounter a_combatEncounter)
    {
        this.m_successVar.value = true;
        this.ExitCombat(a_combatEncounter);
    }
    private void OnCombatFailed(CombatEncounter a_combatEncounter)
    {
        this.m_successVar.value = false;
        this.ExitCombat(a_combatEncounter);
    }
    /// <summary>
    /// Notifies the objectives, records elapsed time, then swaps the encounter hooks for the
    /// level-out and return-to-map hooks. Only then does it switch state, so those hooks are in
    /// place when the level-out state runs.
    /// </summary>
    private void ExitCombat(CombatEncounter a_combatEncounter)
    {
        foreach (var combatObjective in this.m_objectives)
            combatObjective.OnExitCombat();
        EquipmentStats.Instance.Detatch();
        this.m_timeElapsed.value = a_combatEncounter.TimeElapsed;
        CombatEncounter.OnComplete -= this.OnCombatComplete;
        CombatEncounter.OnFailed -= this.OnCombatFailed;
        GameState_Level_Out.OnCleanup += this.OnCleanup;
        GameState_Level_Out.OnComplete += this.OnLevelOutTransitionComplete;
        var cardTableManager = CardTableManager.Instance;
        cardTableManager.OnReturnToMap += this.DoOnReturnToMap;
        Debug.Log((object)"CombatTask->ExitCombat() - Game.Instance.SetActiveGameState<GameState_Level_Out>();");
        Game.Instance.SetActiveGameState<GameState_Level_Out>();
    }
    /// <summary>
    /// Run by the level-out transition. It reads the completion context, waits one frame, stops
    /// combat effects and may play a final-object camera. It then plays the success or failure
    /// voice, applies the caravan environment change and hides the combat HUD.
    /// </summary>
    private IEnumerator OnCleanup(ITransition a_transition)
    {
        GameState_Level_Out.OnCleanup -= this.OnCleanup;
        Player.Instance.CacheAbilityUse();
        var playerController = PlayerController.Instance;
        if (playerController && playerController.Combat)
            playerController.Combat.ResetAttack(true, true);
        var completeContext = CombatEncounter.Instance.EncounterCompleteContext;
        yield return null;
        CombatEffect.CanProcess = false;
        var resultDelay = 0.0f;
        // The camera watches the final object when a successful finish is on screen, or watches
        // the player's object when the player's health is at or below zero.
        if (completeContext != null && completeContext.Success && completeContext.IsInCameraFrustum)
            yield return StartCoroutine(WatchFinalObjectDestruction(a_transition, completeContext));
        else if (completeContext != null && Player.Instance.Health.Get() <= 0.0f)
        {
            completeContext.FinalObject = playerController.gameObject;
            yield return StartCoroutine(WatchFinalObjectDestruction(a_transition, completeContext));
        }
        else if (Player.Instance.Forfeit)
        {
            resultDelay = 0.0f;
        }
        else if (Enumerable.Any<CombatObjective>(this.m_objectives, c => c is CombatObjectiveExitTrigger))
        {
            resultDelay = 0.0f;
        }
        else
        {
            resultDelay = 0.0f;
        }
        // A missing context counts as success for the voice line.
        if (completeContext == null || completeContext.Success)
        {
            if (Voice.Instance != null)
                Voice.Instance.PostTrigger(Voice.Trigger.CombatSuccess);
        }
        else if (Voice.Instance != null)
            Voice.Instance.PostTrigger(Voice.Trigger.CombatFailure);
        if (resultDelay > 0.0f)
            yield return new WaitForSeconds(resultDelay);
        // Dev runs go back to level play and skip the caravan change and the HUD hide.
        if (Game.IsDevRun)
        {
            Game.Instance.SetActiveGameState<GameState_Level_Play>();
        }
        else
        {
            if (this.m_changeCaravanEnvironmentPostCombat.value)
            {
                if (this.m_chooseSpecificCaravanEnvironment.value)
                    CaravanEnvironmentStateManager.SetPendingState(this.m_postCombatCaravanEnvironment);
                else
                    CaravanEnvironmentStateManager.NextEnvironmentState();
            }
            if (UI2D.Instance.CombatHUD.IsShowing)
                UI2D.Instance.CombatHUD.Hide();
        }
    }
    /// <summary>
    /// Reverses the move made in PrepareCombat, returning out-of-action cards to the companion
    /// hand, then processes stats.
    /// </summary>
    private void OnLevelOutTransitionComplete()
    {
        GameState_Level_Out.OnComplete -= this.OnLevelOutTransitionComplete;
        var instance = DeckManager.Instance;
        while (instance.PlayerOutOfActionContainer.Cards.Count > 0)
            Card.Deal(instance.PlayerOutOfActionContainer, instance.PlayerCompanionHand.Container);
        StartCoroutine(this.ProcessCombatStats());
    }
    /// <summary>
    /// Saves and detaches both stat sets and waits for pending asset bundle unloads. It then fires
    /// the post-combat stats event, and the map state is entered from that event's callback.
    /// </summary>
    private IEnumerator ProcessCombatStats()
    {
        CombatStats.Instance.Save();
        EquipmentStats.Instance.Save();
        EquipmentStats.Instance.Detatch();
        CombatStats.Instance.Detatch();
        yield return StartCoroutine(AssetBundleManager.Instance.WaitForNoBundlesToUnload());
        EventManager.Trigger<SimpleEventPostCombatStats>(
            Agent.Make(this), c =>
                {
                    this.OnCombatCompleteEventFinished();
                });
    }
    private void OnCombatCompleteEventFinished()
    {
        Game.Instance.SetActiveGameState<GameState_Map>();
    }
    /// <summary>
    /// The return-to-map hook takes no coroutine, so this wrapper starts one.
    /// </summary>
    private void DoOnReturnToMap()
    {
        StartCoroutine(this.OnReturnToMap());
    }
    private IEnumerator OnReturnToMap()
    {
        yield return StartCoroutine(TransitionCameraOut());
        this.PostCombat1();
    }
    /// <summary>
    /// The post-combat chain runs CardEventPostCombat, then SimpleEventPostCombat, then adds the
    /// stats to the challenge and fires SimpleEventPostCombatStats. Each step starts from the
    /// previous step's callback.
    /// </summary>
    private void PostCombat1()
    {
        EventManager.Trigger<CardEventPostCombat>(c => this.PostCombat2());
    }
    private void PostCombat2()
    {
        EventManager.Trigger<SimpleEventPostCombat>(c => this.PostCombat3());
    }
    private void PostCombat3()
    {
        ChallengeStats.Instance.AddCombatStats(CombatStats.Instance.Save());
        EventManager.Trigger<SimpleEventPostCombatStats>(c => this.PostCombatComplete());
    }
    /// <summary>
    /// Carries poison stacks from the fight over to the player, then runs one end sequence per
    /// objective in list order. Complete runs after the last one.
    /// </summary>
    private void PostCombatComplete()
    {
        Player.Instance.AddPoisonStacks(CombatStats.Instance.NumPoisonStacks);
        var sequencableList = new List<ISequencable>();
        for (var index = 0; index < this.m_objectives.Count; ++index)
        {
            var objective = this.m_objectives[index];
            sequencableList.Add(new CombatObjective.EndCombatTaskSequencable(objective));
        }
        Sequence.Begin(sequencableList, Complete);
    }
    /// <summary>
    /// Removes the remaining hooks and ends the task as finished. The win or loss is carried in the
    /// success variable.
    /// </summary>
    private void Complete()
    {
        this.ClearAllEvents();
        this.EndAction(true);
    }
    /// <summary>
    /// Picks the camera target in stages: the object's transform, then its aim transform, then the
    /// model's "hit" attach node if it differs from the model root, and finally the highest ragdoll
    /// impulse body. An AI controller may override the camera duration.
    /// </summary>
    private IEnumerator WatchFinalObjectDestruction(ITransition a_transition, CombatEncounter.CompleteContext a_encounterCompleteContext)
    {
        var targetTransform = a_encounterCompleteContext.FinalObject.transform;
        float? gloryCamDurationOverride = null;
        var targetable = targetTransform.GetComponent<Targetable>();
        if (targetable != null)
        {
            targetTransform = targetable.AimTransform;
            var aiController = targetable.GetComponent<AIController>();
            if (aiController != null)
                gloryCamDurationOverride = aiController.GloryCameraDurationOverride;
            var model = ModelUtils.GetModel<Targetable>(targetable);
            if (model != null)
            {
                var node = model.FindAttachNode("hit");
                if(node != model.transform)
                {
                    targetTransform = node;
                }
                var ragdoll = model.GetComponentInChildren<Ragdoll>();
                if (ragdoll != null && ragdoll.SceneParent != null)
                {
                    var ragdollDefinition = ragdoll.SceneParent.GetComponent<RagdollDefinition>();
                    if (ragdollDefinition != null)
                    {
                        var impulseBodies = ragdollDefinition.ImpulseBodies;
                        Transform highestNode = null;
                        // Finds the impulse body with the greatest world height. The first body is
                        // always taken, so any non-empty array yields a node.
                        var highestPos = float.MinValue;
                        for (var index = 0; index < impulseBodies.Length; ++index)
                        {
                            var candidate = impulseBodies[index];
                            var candidateHeight = candidate.position.y;
                            if (highestNode == null || candidateHeight > highestPos)
                            {
                                highestNode = candidate;
                                highestPos = candidateHeight;
                            }
                        }
                        if (highestNode != null)
                            targetTransform = highestNode;
                    }
                }
            }
        }
        
        // The player gets the glory camera, a portal gets the portal camera, and any other object
        // gets the death camera.
        GloryCamera gloryCamera = null;
        if (a_encounterCompleteContext.FinalObject.GetComponent<PlayerController>() != null)
            gloryCamera = LevelManager.Instance.GloryCameraPrefab;
        else if (a_encounterCompleteContext.FinalObject.GetComponent<Portal>() != null)
            gloryCamera = LevelManager.Instance.PortalCameraPrefab;
        else
            gloryCamera = LevelManager.Instance.DeathCameraPrefab;
        if (gloryCamera != null)
        {
            GloryCamera instance = Object.Instantiate(gloryCamera);
            StartCoroutine(instance.Play(targetTransform, gloryCamDurationOverride, true));
            // Waits the camera's last duration minus 8.5 seconds, clamped at zero. A 10-second
            // camera waits 1.5 seconds, and a 6-second camera does not wait.
            yield return StartCoroutine(this.WaitForRealSeconds(Mathf.Max(0.0f, instance.LastDuration - 8.5f)));
        }
    }
    /// <summary>
    /// Uses real time since startup, so the wait is unaffected by the game's time scale. A time of
    /// zero or less returns without yielding.
    /// </summary>
    private IEnumerator WaitForRealSeconds(float a_time)
    {
        var realtimeSinceStartup = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < realtimeSinceStartup + a_time)
            yield return null;
    }
    #endregion Implementation
    
    #region Validation
    
    /// <summary>
    /// Appends an error for a quest prefab containing effect controllers, for no scene source at
    /// all, or for a Corrupted faction. It resolves the prefab synchronously to inspect its
    /// children, including inactive ones.
    /// </summary>
    public override string Validate()
    {
        var error = base.Validate();
        if (m_questPrefab != null && m_questPrefab.value != null && !m_questPrefab.value.IsNull)
        {
            var questProp = m_questPrefab.value.Resolve<LevelProp>();
            var effectControllers = questProp.GetComponentsInChildren<EffectController>(true);
            if (effectControllers.Length > 0)
                error = error + " Node " + this.node.ID + ": '" + this.name + "' -> CombatTask.m_questPrefab (" + (object)questProp + ") contains EffectControllers! Replace SFX with AmbientController and remove ParticleEffectController.'";
        }
        if(!this.UsingSceneLink && !this.UsingSceneSetLink && (this.Scene == null && this.SceneSet == null))
            error = error + " Node " + this.node.ID + ": '" + this.name + "' -> CombatTask has no scene or sceneset'";
        if (m_environmentStateFaction != null && m_environmentStateFaction.value == EnvironmentStateFaction.Corrupted)
            error = error + " Node " + this.node.ID + ": '" + this.name + "' -> CombatTask has environment faction set to Corrupted!'";
        return error;
    }
    public IEnumerable<Keyword> Keywords
    {
        get
        {
            yield return Keyword.Combat;
        }
    }
    /// <summary>
    /// Yields each objective that is not null, in list order.
    /// </summary>
    public IEnumerable<ICardHolder> GetCardHolders()
    {
        for (var i = 0; i < this.m_objectives.Count; ++i)
        {
            var objective = this.m_objectives[i];
            if(objective != null)
            {
                yield return objective;
            }
        }
    }
    /// <summary>
    /// Yields no proxies.
    /// </summary>
    public IEnumerable<ICardHolderProxy> GetCardHolderProxies()
    {
        yield break;
    }
    #endregion Validation
}
