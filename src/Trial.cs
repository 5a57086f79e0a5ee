/*
 * Drives a card-game trial through four phases (Init, Start, Resolve, UpdateProgress). Each phase
 * instantiates the linked Encounter prefab, runs it either headless or attached to the encounter
 * panel, destroys it, and reports back through a chain of private continuation callbacks. Init
 * must come first: it picks and instantiates one success and one failure TrialOutcome, from a
 * bespoke link, the trial's own prefab pool or universal assets, favouring outcomes that share a
 * preferred keyword. SetStatus records the result, and ExecuteOutcome then resolves and destroys
 * the matching outcome, adding score only on success. Outcomes, difficulty, dealer card ids and
 * boss string keys round-trip through Save and Load.
 */
using Fentera;
using Action = System.Action;
using Fentera.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using NodeCanvas.Framework;

public abstract class Trial : MonoBehaviour, IKeywordOwner, IValidatable, ITaskHolderProxy, IStatModSource
{
    /// <summary>
    /// Key of the encounter prefab. EncounterPrefab resolves it together with m_encounterLoad,
    /// which StartEncounterLoad fills and WaitForEncounterLoad waits on.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    [AssetBundleLink(typeof(Encounter), "encounters", true)]
    private string m_encounterPrefab;
    /// <summary>
    /// Shared with every encounter instance, since CreateEncounter assigns it to each one.
    /// UpdateBBFields fills it from this component and its TrialContexts.
    /// </summary>
    [SerializeField]
    private Blackboard m_blackboard;

    /// <summary>
    /// When this link resolves to a prefab, GetOutcome uses it and ignores the pool, and Validate
    /// skips the pool coverage check for success outcomes.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private TrialOutcomeLink m_successOutcomeLink = new TrialOutcomeLink();
    [SerializeField]
    private List<TrialOutcomeLink> m_successOutcomePrefabPool = new List<TrialOutcomeLink>();

    /// <summary>
    /// Failure counterpart of the success link: a resolved prefab here overrides the failure pool
    /// in both GetOutcome and Validate.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private TrialOutcomeLink m_failureOutcomeLink = new TrialOutcomeLink();
    [SerializeField]
    private List<TrialOutcomeLink> m_failureOutcomePrefabPool = new List<TrialOutcomeLink>();

    /// <summary>
    /// InitObjective places this objective in slot 0 of a new ObjectiveChannel. Init and SetStatus
    /// mirror the trial status onto its state.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    [IncludeParseVariables]
    private ObjectiveChannel.Objective m_objective = new ObjectiveChannel.Objective();

    /// <summary>
    /// Only CreateEncounter writes this, so it names the phase whose encounter was built most
    /// recently.
    /// </summary>
    private PhaseType m_phase = PhaseType.Init;
    private StatusType m_status = StatusType.InProgress;

    private Encounter.PrefabLoad m_encounterLoad = new Encounter.PrefabLoad();
    /// <summary>
    /// Instances are parented under this transform by Init or Load and stay null until then.
    /// IsInitialised needs both outcomes to be set.
    /// </summary>
    private TrialOutcome m_successOutcome = null;
    private TrialOutcome m_failureOutcome = null;
    private ObjectiveChannel m_objectiveChannel = null;
    /// <summary>
    /// Init clamps this to 0..MaxDifficulty, while Load restores the saved value as it is.
    /// </summary>
    private int m_difficulty = 0;

    /// <summary>
    /// Init clears both dealer prefab lists before running the Init encounter.
    /// </summary>
    private List<Card> m_dealerCardPrefabs = new List<Card>();
    private List<Card> m_optionalDealerCardPrefabs = new List<Card>();
    private List<Keyword> m_preferredRewardKeywords = new List<Keyword>();
    private List<Keyword> m_preferredPenaltyKeywords = new List<Keyword>();
    /// <summary>
    /// CreateDealerCard adds live dealer cards here. Each card's OnDestroyed handler removes it
    /// again, and OnResolveComplete empties the list.
    /// </summary>
    private List<Card> m_dealerCardInstances = new List<Card>();
    private BossStringData m_bossStrings = new BossStringData();

    public delegate void StatusTypeDelegate(Trial a_trial, StatusType a_statusType);
    /// <summary>
    /// Raised by SetStatus after the status and the objective state are updated, and before the
    /// status event is triggered.
    /// </summary>
    public StatusTypeDelegate OnStatusSet = null;

    public delegate void ObjectiveChannelDelegate(Trial a_trial, ObjectiveChannel a_objectiveChannel);
    /// <summary>
    /// Raised by InitObjective only when it builds a new channel.
    /// </summary>
    public ObjectiveChannelDelegate OnObjectiveChannelInit = null;

    public abstract Type OutcomeType { get; }

    public abstract Type OutputType { get; }

    public enum PhaseType
    {
        Init = 0,
        Start,
        Resolve,
        UpdateProgress,
    }

    public enum StatusType
    {
        InProgress = 0,
        Success,
        Failure,
    }

    /// <summary>
    /// Difficulties run from 0 to 9 inclusive, so ValidateOutcomePool checks ten levels.
    /// </summary>
    public static readonly int MaxDifficulty = 9;

    /// <summary>
    /// Bundles what GetOutcome needs besides the bespoke link: the outcome type to accept, the pool
    /// to draw from and the keywords that mark a preferred pick.
    /// </summary>
    public class TrialOutcomeGetterData
    {
        public TrialOutcome.OutcomeType Type;
        public List<TrialOutcomeLink> PrefabPool;
        public List<Keyword> PreferredKeywords;
    }

    public PhaseType Phase { get { return m_phase; } }

    public StatusType Status { get { return m_status; } }

    public Blackboard Blackboard { get { return m_blackboard; } }

    /// <summary>
    /// Resolves on every read, using the load handle filled by StartEncounterLoad.
    /// </summary>
    public Encounter EncounterPrefab { get { return Encounter.ResolveEncounterPrefab(m_encounterPrefab, m_encounterLoad, this); } }

    public ObjectiveChannel.Objective Objective { get { return m_objective; } }

    public ObjectiveChannel ObjectiveChannel { get { return m_objectiveChannel; } }

    public int Difficulty { get { return m_difficulty; } }

    public bool IsInitialised { get { return SuccessOutcome != null && FailureOutcome != null; } }

    public List<Card> DealerCardPrefabs { get { return m_dealerCardPrefabs; } }

    public List<Card> OptionalDealerCardPrefabs { get { return m_optionalDealerCardPrefabs; } }

    public List<TrialOutcomeLink> SuccessOutcomePrefabPool { get { return m_successOutcomePrefabPool; } }

    public List<TrialOutcomeLink> FailureOutcomePrefabPool { get { return m_failureOutcomePrefabPool; } }

    public TrialOutcome SuccessOutcome { get { return m_successOutcome; } }

    public TrialOutcome FailureOutcome { get { return m_failureOutcome; } }

    public List<Keyword> PreferredRewardKeywords { get { return m_preferredRewardKeywords; } }

    public List<Keyword> PreferredPenaltyKeywords { get { return m_preferredPenaltyKeywords; } }

    public List<Card> DealerCardInstances { get { return m_dealerCardInstances; } }

    public BossStringData BossStrings { get { return m_bossStrings; } }

    /// <summary>
    /// Returns the outcome that matches the current status, so it is null while the trial is
    /// InProgress.
    /// </summary>
    public TrialOutcome Outcome
    {
        get
        {
            switch (m_status)
            {
                case StatusType.Success:
                    return SuccessOutcome;
                case StatusType.Failure:
                    return FailureOutcome;
            }
            return null;
        }
    }

    /// <summary>
    /// Pushes fields into the blackboard every time the component is enabled.
    /// </summary>
    private void OnEnable()
    {
        UpdateBBFields();
    }

    /// <summary>
    /// Null outcomes are saved as null. Dealer cards are stored by CardData.InstanceId, so Load can
    /// find the live instances again rather than the prefabs.
    /// </summary>
    public TrialData Save()
    {
        TrialData data = new TrialData();

        //Successful outcome
        data.SuccessOutcomeData = SuccessOutcome == null ? null : SuccessOutcome.Save();

        //Failed outcome
        data.FailureOutcomeData = FailureOutcome == null ? null : FailureOutcome.Save();

        //Difficulty
        data.Difficulty = Difficulty;

        //Dealer cards
        data.DealerCards = new List<string>();
        // Order is kept so Load restores the dealer list in the same sequence.
        for (int i=0; i<m_dealerCardInstances.Count; i++)
        {
            data.DealerCards.Add(m_dealerCardInstances[i].CardData.InstanceId);
        }

        //Boss strings
        m_bossStrings.Save(data);

        return data;
    }

    /// <summary>
    /// Null data leaves the trial untouched. Outcomes are rebuilt from their ids through
    /// LoadTrialOutcome, and dealer ids are looked up among existing card instances.
    /// </summary>
    public void Load(TrialData a_trialData)
    {
        if (a_trialData != null)
        {
            //Successful outcome
            m_successOutcome = LoadTrialOutcome(a_trialData.SuccessOutcomeData);

            //Failed outcome
            m_failureOutcome = LoadTrialOutcome(a_trialData.FailureOutcomeData);

            //Difficulty
            m_difficulty = a_trialData.Difficulty;

            //Dealer cards
            for (int i=0; i<a_trialData.DealerCards.Count; i++)
            {
                // An id that no longer matches a card instance returns null, and that card is
                // skipped. Loaded cards are appended to whatever the list already holds.
                Card dealerCard = Card.GetCardInstanceByInstanceId(a_trialData.DealerCards[i]);
                if (dealerCard != null)
                {
                    m_dealerCardInstances.Add(dealerCard);
                }
            }

            //Boss strings
            m_bossStrings.Load(a_trialData);
        }
    }

    /// <summary>
    /// Finds the outcome prefab by saved id in AssetManager, instantiates it under this transform
    /// and restores its state. It returns null when the data is null or the id is unknown.
    /// </summary>
    private TrialOutcome LoadTrialOutcome(TrialOutcomeData a_data)
    {
        if (a_data != null)
        {
            TrialOutcome prefab = AssetManager.Instance.TrialOutcomes.GetById(a_data.Id);
            if (prefab != null)
            {
                TrialOutcome trialOutcome = prefab.Instantiate(transform);
                trialOutcome.Load(a_data);

                return trialOutcome;
            }
        }
        return null;
    }

    /// <summary>
    /// Fills the blackboard from this trial first, then lets each TrialContext on the same
    /// GameObject do the same.
    /// </summary>
    public void UpdateBBFields()
    {
        BBParameter.SetBBFields(this, m_blackboard);

        TrialContext[] contexts = GetComponents<TrialContext>();
        foreach (TrialContext context in contexts)
        {
            context.UpdateBBFields();
        }
    }

    public void UpdateTraitBBFields()
    {
        if (SuccessOutcome != null)
        {
            SuccessOutcome.UpdateTraitBBFields();
        }

        if (FailureOutcome != null)
        {
            FailureOutcome.UpdateTraitBBFields();
        }
    }

    /// <summary>
    /// The result flows to the objective state, then to OnStatusSet, then to the
    /// CardEventOnTrialStatusSet event, and a_callback runs from the event's completion handler.
    /// </summary>
    public void SetStatus(StatusType a_status, System.Action a_callback)
    {
        // When the win-all cheat flag is set, a Failure request becomes Success, while InProgress
        // passes through unchanged. The fail-all flag is checked only if win-all is off.
        if (DebugMenu_Cheats.TrialsWinAll)
        {
            if (a_status != StatusType.InProgress)
            {
                a_status = StatusType.Success;
            }
        }
        else if (DebugMenu_Cheats.TrialsFailAll)
        {
            if (a_status != StatusType.InProgress)
            {
                a_status = StatusType.Failure;
            }
        }

        m_status = a_status;

        if (Objective != null)
        {
            switch (a_status)
            {
                case StatusType.InProgress:
                    Objective.SetState(ObjectiveChannel.Objective.StateType.InProgress);
                    break;
                case StatusType.Success:
                    Objective.SetState(ObjectiveChannel.Objective.StateType.Complete);
                    break;
                case StatusType.Failure:
                    Objective.SetState(ObjectiveChannel.Objective.StateType.Failed);
                    break;
            }
        }

        if (OnStatusSet != null)
        {
            OnStatusSet(this, m_status);
        }

        // a_callback is invoked without a null check, so callers must supply one.
        EventManager.Trigger<CardEventOnTrialStatusSet>(Agent.Make(this), (a) =>
        {
            a_callback();
        });
    }

    public void StartEncounterLoad()
    {
        Encounter.StartPrefabLoad(m_encounterPrefab, m_encounterLoad);
    }

    public void WaitForEncounterLoad(Action a_callback)
    {
        StartCoroutine(Encounter.WaitForPrefabLoad(m_encounterLoad, a_callback));
    }

    /// <summary>
    /// Sets the phase first, then clones the prefab and gives it this trial's blackboard. It nests
    /// the card's StringLibrary into the encounter's so the encounter can look up card strings.
    /// </summary>
    private Encounter CreateEncounter(TrialCard a_card, PhaseType a_phase)
    {
        m_phase = a_phase;

        Encounter prefab = EncounterPrefab;

        Encounter encounterInstance = Instantiate(prefab);

        encounterInstance.blackboard = Blackboard;
        encounterInstance.StringLibrary.AddNestedLibrary(a_card.StringLibrary);

        return encounterInstance;
    }

    /// <summary>
    /// Waits for the voice text delay, if any, before attaching the encounter to the panel and
    /// beginning it. Begin receives the callback that leads to the detach step.
    /// </summary>
    private IEnumerator BeginAttachedEncounter(TrialCard a_card, Encounter a_encounter, System.Action a_callback)
    {
        float delay = Voice.Instance.CalculateTextDelay();
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        CardTableManager.Instance.EncounterPanel.AttachEncounter(a_encounter);

        a_encounter.Begin(a_card, a_callback);
    }

    /// <summary>
    /// Shared teardown for attached encounters. It returns spawner cards from the enemy and
    /// friendly containers, detaches the encounter, blocks map selection, then discards every
    /// display card except the trial card, and only then calls a_callback.
    /// </summary>
    private void EndAttachedEncounter(TrialCard a_card, Encounter a_encounter, Action<TrialCard, Encounter> a_callback)
    {
        List<Card> cards = new List<Card>();

        DeckManager.Instance.ReturnSpawnerCards(DeckManager.Instance.EnemyContainer);
        DeckManager.Instance.ReturnSpawnerCards(DeckManager.Instance.FriendlyContainer);

        if (a_encounter != null)
        {
            CardTableManager.Instance.EncounterPanel.DetachEncounter(a_encounter);
        }

        // Selection stays blocked from here, and nothing in this teardown unblocks it.
        UISelection.BlockSelection(Map.Instance.SelectableGroup);

        CardContainer container = DeckManager.Instance.DisplayContainer;
        // Collects the cards into a new list so the discard does not change the container while it
        // is being walked.
        for (int i = 0; i < container.Cards.Count; i++)
        {
            Card card = container.Cards[i];
            if (card != a_card)
            {
                cards.Add(card);
            }
        }

        // The discard's QueueCallback is the only route to a_callback, so the next phase step
        // waits until the batch discard has been processed.
        CardBatchDeal.Data destroyCardData = new CardBatchDeal.Data
        {
            Cards = cards,
            QueueCallback = (d) =>
            {
                a_callback(a_card, a_encounter);
            }
        };

        Card.Discard(destroyCardData);
    }

    /// <summary>
    /// Resets status and objective, clears dealer prefabs and clamps difficulty. It then runs the
    /// Init encounter headless and continues to InitSuccessOutcome, then InitFailOutcome, then
    /// OnInitComplete.
    /// </summary>
    public void Init(TrialCard a_card, int a_difficulty, Action<Trial, TrialCard> a_callback)
    {
        m_status = StatusType.InProgress;
        if (Objective != null)
        {
            Objective.SetState(ObjectiveChannel.Objective.StateType.InProgress);
        }
        m_dealerCardPrefabs.Clear();
        m_optionalDealerCardPrefabs.Clear();

        // For example, a request of 12 becomes 9 and a request of -1 becomes 0.
        m_difficulty = Mathf.Clamp(a_difficulty, 0, MaxDifficulty);

        Encounter encounter = CreateEncounter(a_card, PhaseType.Init);
        if (encounter != null)
        {
            // RunBehaviour runs the encounter without attaching it to the panel, unlike the Start,
            // Resolve and UpdateProgress paths that use BeginAttachedEncounter.
            encounter.RunBehaviour(a_card, () =>
            {
                InitSuccessOutcome(a_card, encounter, a_callback);
            });
        }
        else
        {
            InitSuccessOutcome(a_card, null, a_callback);
        }
    }

    /// <summary>
    /// The failure outcome is set up only from inside the success outcome's Init callback, so the
    /// two outcomes are initialised one after the other.
    /// </summary>
    private void InitSuccessOutcome(TrialCard a_card, Encounter a_encounter, Action<Trial, TrialCard> a_callback)
    {
        TrialOutcomeGetterData getterData = new TrialOutcomeGetterData()
        {
            Type = TrialOutcome.OutcomeType.Success,
            PrefabPool = SuccessOutcomePrefabPool,
            PreferredKeywords = PreferredRewardKeywords
        };

        m_successOutcome = InitOutcome(a_card, m_successOutcomeLink, getterData, () =>
        {
            InitFailOutcome(a_card, a_encounter, a_callback);
        });
    }

    private void InitFailOutcome(TrialCard a_card, Encounter a_encounter, Action<Trial, TrialCard> a_callback)
    {
        TrialOutcomeGetterData getterData = new TrialOutcomeGetterData()
        {
            Type = TrialOutcome.OutcomeType.Failure,
            PrefabPool = FailureOutcomePrefabPool,
            PreferredKeywords = PreferredPenaltyKeywords
        };

        m_failureOutcome = InitOutcome(a_card, m_failureOutcomeLink, getterData, () =>
        {
            OnInitComplete(a_card, a_encounter, a_callback);
        });
    }

    /// <summary>
    /// Picks a prefab through GetOutcome, instantiates it under this transform and lets its Init
    /// call a_callback. With no prefab, it calls a_callback at once and returns null, so the chain
    /// still completes.
    /// </summary>
    private TrialOutcome InitOutcome(TrialCard a_card, TrialOutcomeLink a_outcomePrefabLink, TrialOutcomeGetterData a_getterData, Action a_callback)
    {
        TrialOutcome outcome = null;

        TrialOutcome outcomePrefab = GetOutcome(a_outcomePrefabLink, a_getterData);
        if (outcomePrefab != null)
        {
            outcome = outcomePrefab.Instantiate(transform);
            outcome.Init(a_card, Difficulty, a_callback);
        }
        else if (a_callback != null)
        {
            a_callback();
        }

        return outcome;
    }

    /// <summary>
    /// Destroys the Init encounter only after both outcomes have been set up, then hands control
    /// back.
    /// </summary>
    private void OnInitComplete(TrialCard a_card, Encounter a_encounter, Action<Trial, TrialCard> a_callback)
    {
        if (a_encounter != null)
        {
            Destroy(a_encounter.gameObject);
        }

        if (a_callback != null)
        {
            a_callback(this, a_card);
        }
    }
		
	/// <summary>
	/// Reuses an existing objective channel by resetting it to index 0, or builds one. a_attach
	/// chooses between showing the Start encounter on the panel, with the full teardown, or running
	/// it headless.
	/// </summary>
	public void StartTrial(TrialCard a_card, bool a_attach, Action<Trial, TrialCard> a_callback)
    {
        if (ObjectiveChannel == null)
        {
            InitObjective();
        }
        else
        {
            ObjectiveChannel.SetIndex(0);
        }

        Encounter encounter = CreateEncounter(a_card, PhaseType.Start);

        if (a_attach)
        {
            if (encounter != null)
            {
                StartCoroutine(BeginAttachedEncounter(a_card, encounter, () =>
                {
                    OnStartTrialAttachedComplete(a_card, encounter, a_callback);
                }));
            }
            else
            {
                OnStartTrialAttachedComplete(a_card, null, a_callback);
            }
        }
        else
        {
            if (encounter != null)
            {
                encounter.RunBehaviour(a_card, () =>
                {
                    OnStartTrialComplete(a_card, encounter, a_callback);
                });
            }
            else
            {
                OnStartTrialComplete(a_card, null, a_callback);
            }
        }
    }

    /// <summary>
    /// The attached route must go through EndAttachedEncounter so spawner and display cards are
    /// cleared before the encounter is destroyed.
    /// </summary>
    private void OnStartTrialAttachedComplete(TrialCard a_card, Encounter a_encounter, Action<Trial, TrialCard> a_callback)
    {
        EndAttachedEncounter(a_card, a_encounter, (c, e) =>
        {
            OnStartTrialComplete(c, e, a_callback);
        });
    }

    /// <summary>
    /// a_callback is called without a null check here, so StartTrial callers must pass one.
    /// </summary>
    private void OnStartTrialComplete(TrialCard a_card, Encounter a_encounter, Action<Trial, TrialCard> a_callback)
    {
        if (a_encounter != null)
        {
            Destroy(a_encounter.gameObject);
        }

        a_callback(this, a_card);
    }

    /// <summary>
    /// Resolve always shows its encounter on the panel, then runs the shared teardown before
    /// OnResolveComplete.
    /// </summary>
    public void Resolve(TrialCard a_card, Action<Trial, TrialCard> a_callback)
    {
        Encounter encounter = CreateEncounter(a_card, PhaseType.Resolve);
        if (encounter != null)
        {
            StartCoroutine(BeginAttachedEncounter(a_card, encounter, () =>
            {
                Resolve_Detach(a_card, encounter, a_callback);
            }));
        }
        else
        {
            Resolve_Detach(a_card, null, a_callback);
        }
    }

    private void Resolve_Detach(TrialCard a_card, Encounter a_encounter, Action<Trial, TrialCard> a_callback)
    {
        EndAttachedEncounter(a_card, a_encounter, (c, e) =>
        {
            OnResolveComplete(c, e, a_callback);
        });
    }

    /// <summary>
    /// Walks the dealer list backwards because OnDealerCardDestroyed removes each card from the
    /// same list. This unhooks and forgets the cards; it does not destroy them. It then parks the
    /// objective channel at index -1.
    /// </summary>
    private void OnResolveComplete(TrialCard a_card, Encounter a_encounter, Action<Trial, TrialCard> a_callback)
    {
        for (int i=m_dealerCardInstances.Count-1; i>=0; i--)
        {
            OnDealerCardDestroyed(m_dealerCardInstances[i]);
        }

        if (ObjectiveChannel != null)
        {
            ObjectiveChannel.SetIndex(-1);
        }

        if (a_encounter != null)
        {
            Destroy(a_encounter.gameObject);
        }

        a_callback(this, a_card);
    }

    /// <summary>
    /// Same attached flow as Resolve, but leaves dealer cards and the objective channel as they
    /// are.
    /// </summary>
    public void UpdateProgress(TrialCard a_card, Action<Trial, TrialCard> a_callback)
    {
        Encounter encounter = CreateEncounter(a_card, PhaseType.UpdateProgress);
        if (encounter != null)
        {
            StartCoroutine(BeginAttachedEncounter(a_card, encounter, () =>
            {
                UpdateProgress_Detach(a_card, encounter, a_callback);
            }));
        }
        else
        {
            UpdateProgress_Detach(a_card, null, a_callback);
        }
    }

    private void UpdateProgress_Detach(TrialCard a_card, Encounter a_encounter, Action<Trial, TrialCard> a_callback)
    {
        EndAttachedEncounter(a_card, a_encounter, (c, e) =>
        {
            OnUpdateProgressComplete(c, e, a_callback);
        });
    }

    /// <summary>
    /// Unlike Resolve and StartTrial, this step tolerates a null callback.
    /// </summary>
    private void OnUpdateProgressComplete(TrialCard a_card, Encounter a_encounter, Action<Trial, TrialCard> a_callback)
    {
        if (a_encounter != null)
        {
            Destroy(a_encounter.gameObject);
        }

        if(a_callback != null)
        {
            a_callback(this, a_card);
        }
    }

    /// <summary>
    /// Uses Outcome, so the status must already be Success or Failure. On success it adds the trial
    /// card's score under a category chosen by whether an Adventure component sits on this
    /// GameObject; a failure skips scoring. With no outcome, it calls back with null.
    /// </summary>
    public void ExecuteOutcome(TrialCard a_trialCard, Action<TrialOutcome> a_callback)
    {
        TrialOutcome outcome = Outcome;
        // Unity's implicit bool conversion is false for null and for a destroyed object.
        if (outcome)
        {
            if (outcome.Type == TrialOutcome.OutcomeType.Success)
            {
                Adventure adventure = GetComponent<Adventure>();
                ScoreCategoryEnum cat = adventure != null ? ScoreCategoryEnum.TrialX : ScoreCategoryEnum.DominanceTrialX;

                Player.Instance.AddScore(cat, a_trialCard.CardData.Id, a_trialCard.ScoreValue, true, this, () =>
                {
                    OnOutcomeComplete_ScoreApplied(a_trialCard, outcome, a_callback);
                });
            }
            else
            {
                OnOutcomeComplete_ScoreApplied(a_trialCard, outcome, a_callback);
            }
        }
        else
        {
            OnOutcomeComplete_Callback(null, a_callback);
        }
    }

    /// <summary>
    /// Posts analytics, applies the subclass input hook, then resolves the outcome. The executed
    /// event and the final callback follow from the resolve's completion.
    /// </summary>
    private void OnOutcomeComplete_ScoreApplied(TrialCard a_trialCard, TrialOutcome a_outcome, Action<TrialOutcome> a_callback)
    {
        Analytics.PostTrialComplete(a_trialCard, a_outcome.Type);

        ApplyOutcomeInput(a_outcome);

        a_outcome.Resolve(a_trialCard, (o) =>
        {
            OnOutcomeComplete_Event(o, a_callback);
        });
    }

    /// <summary>
    /// Empty by default. Subclasses can apply their own input to the outcome before it resolves.
    /// </summary>
    protected virtual void ApplyOutcomeInput(TrialOutcome a_outcome) { }

    private void OnOutcomeComplete_Event(TrialOutcome a_outcome, Action<TrialOutcome> a_callback)
    {
        EventManager.Trigger<CardEventOnTrialOutcomeExecuted>(Agent.Make(this), (a) =>
        {
            OnOutcomeComplete_Callback(a_outcome, a_callback);
        });
    }

    /// <summary>
    /// The caller's callback runs before the outcome's GameObject is destroyed, so it can still
    /// read the outcome.
    /// </summary>
    private void OnOutcomeComplete_Callback(TrialOutcome a_outcome, Action<TrialOutcome> a_callback)
    {
        if (a_callback != null)
        {
            a_callback(a_outcome);
        }

        if (a_outcome != null)
        {
            Destroy(a_outcome.gameObject);
        }
    }

    /// <summary>
    /// Builds a debug log of its choice while it works. A resolved bespoke link wins outright.
    /// Otherwise it gathers valid outcomes from the prefab pool, falling back to universal assets
    /// only if the pool yields none, and then picks at random, from the preferred subset when that
    /// is not empty.
    /// </summary>
    private TrialOutcome GetOutcome(TrialOutcomeLink a_prefabLink, TrialOutcomeGetterData a_getterData)
    {
        string log = string.Format("Getting TrialOutcome for {0}", gameObject.name);

        TrialOutcome resultPrefab = null;

        TrialOutcome bespokeOutcome = a_prefabLink != null ? a_prefabLink.Resolve() : null;
        if (bespokeOutcome != null)
        {
            log += "\nUsing bespoke outcome: " + bespokeOutcome.gameObject.name;

            resultPrefab = bespokeOutcome;
        }
        else
        {
            List<TrialOutcome> outcomeOptions = new List<TrialOutcome>();
            List<TrialOutcome> outcomePreferred = new List<TrialOutcome>();

            // Each pool entry is resolved and passed to ValidateOutcome, which drops wrong-type or
            // incompatible outcomes.
            if (a_getterData.PrefabPool.Count > 0)
            {
                log += "\nPrefab pool contains:";
                for (int i = 0; i < a_getterData.PrefabPool.Count; i++)
                {
                    TrialOutcome outcome = a_getterData.PrefabPool[i].Resolve();

                    log += "\n    -" + outcome.gameObject.name;

                    ValidateOutcome(outcome, a_getterData.Type, a_getterData.PreferredKeywords, outcomeOptions, outcomePreferred);
                }
                log += "\n";
            }

            // The universal scan also covers a pool that was non-empty but gave no valid outcome.
            if(outcomeOptions.Count == 0)
            {
                log += "\nChecking universal assets:";
                // A copy of the asset list is walked, so the scan does not read the AssetManager
                // collection directly while filtering.
                List<TrialOutcome> trialOutcomes = new List<TrialOutcome>(AssetManager.Instance.TrialOutcomes.Assets);
                for (int i = 0; i < trialOutcomes.Count; i++)
                {
                    TrialOutcome outcome = trialOutcomes[i];
                    if (outcome.Universal)
                    {
                        log += "\n    -" + outcome.gameObject.name;

                        ValidateOutcome(outcome, a_getterData.Type, a_getterData.PreferredKeywords, outcomeOptions, outcomePreferred);
                    }
                }
                log += "\n";
            }

            log += string.Format("\nFound {0} possible outcomes", outcomeOptions.Count);
            for (int i = 0; i < outcomeOptions.Count; i++)
            {
                TrialOutcome outcome = outcomeOptions[i];
                
                log += "\n    -" + outcomeOptions[i].gameObject.name;
                if (outcomePreferred.Contains(outcome))
                {
                    log += " (Preferred)";
                }
            }
            log += "\n";

            // Random.Range with ints excludes the upper bound, so every index is valid. For
            // example, with options A, B and C where only B is preferred, B is always chosen; with
            // no preferred outcome, each of the three has a one-in-three chance.
            if (outcomePreferred.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, outcomePreferred.Count);
                resultPrefab = outcomePreferred[index];

                log += "\nUsing Preferred Outcome: " + resultPrefab.gameObject.name + "\n";
            }
            else if (outcomeOptions.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, outcomeOptions.Count);
                resultPrefab = outcomeOptions[index];

                log += "\nUsing Outcome: " + resultPrefab.gameObject.name + "\n";
            }
        }

        // Reached when the bespoke link, the pool and the universal assets all gave nothing; the
        // null result makes InitOutcome skip instantiation.
        if (resultPrefab == null)
        {
            log += "\nNo outcome found\n";
        }

        Debug.Log(log);

        return resultPrefab;
    }

    /// <summary>
    /// Accepts an outcome only if it is non-null, of the requested type and compatible with this
    /// trial. Every accepted outcome goes into the possible list, and those with a preferred
    /// keyword also go into the preferred list.
    /// </summary>
    private void ValidateOutcome(TrialOutcome a_trialOutcome, TrialOutcome.OutcomeType a_type, List<Keyword> a_preferredKeywords, List<TrialOutcome> a_possibleOutcomes, List<TrialOutcome> a_preferredOutcomes)
    {
        if (a_trialOutcome != null && a_trialOutcome.Type == a_type && TrialOutcome.IsCompatible(this, a_trialOutcome))
        {
            a_possibleOutcomes.Add(a_trialOutcome);

            if (IsPreferredOutcome(a_trialOutcome, a_preferredKeywords))
            {
                a_preferredOutcomes.Add(a_trialOutcome);
            }
        }
    }

    /// <summary>
    /// Returns true on the first keyword the outcome shares with the preferred list, compared with
    /// ==. An empty preferred list always gives false.
    /// </summary>
    private bool IsPreferredOutcome(TrialOutcome a_trialOutcome, List<Keyword> a_preferredKeywords)
    {
        for(int i=0; i<a_preferredKeywords.Count; i++)
        {
            Keyword preferredKeyword = a_preferredKeywords[i];
            foreach(Keyword keyword in a_trialOutcome.Keywords)
            {
                if(keyword == preferredKeyword)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void SetSuccessOutcomeLink(TrialOutcomeLink a_trialOutcomeLink)
    {
        SetTrialOutcomeLink(m_successOutcomeLink, a_trialOutcomeLink);
    }

    public void SetFailureOutcomeLink(TrialOutcomeLink a_trialOutcomeLink)
    {
        SetTrialOutcomeLink(m_failureOutcomeLink, a_trialOutcomeLink);
    }

    /// <summary>
    /// Sets the existing serialized link to the target's resolved prefab rather than replacing the
    /// field, so the field object stays the same.
    /// </summary>
    private void SetTrialOutcomeLink(TrialOutcomeLink a_trialOutcomeLink, TrialOutcomeLink a_to)
    {
        a_trialOutcomeLink.Set(a_to.Resolve());
    }

    /// <summary>
    /// Builds the objective channel on equip only when the equip data asks for it; otherwise
    /// StartTrial builds it later.
    /// </summary>
    public void OnEquipped(PlayerTrials.EquipData a_equipData)
    {
        if (a_equipData.InitObjective)
        {
            InitObjective();
        }
    }

    /// <summary>
    /// Builds a channel only when the objective text has a key and the Card on this GameObject has
    /// at least one trait. Without a key the channel is cleared; with a key but no trait, any
    /// earlier channel is left in place.
    /// </summary>
    public void InitObjective()
    {
        if (m_objective.SingleText.HasKey)
        {
            Card card = GetComponent<Card>();
            Card.CardTrait trait = card.CardTraits.FirstOrDefault();
            if (trait != null)
            {
                m_objectiveChannel = new ObjectiveChannel();
                // The channel holds the serialized objective itself, so later state changes made
                // through Objective show in the channel too.
                m_objectiveChannel.Objectives[0] = m_objective;
                m_objectiveChannel.StringLibrary = GetComponent<StringLibrary>();
                m_objectiveChannel.SetIndex(0);

                if (OnObjectiveChannelInit != null)
                {
                    OnObjectiveChannelInit(this, m_objectiveChannel);
                }
            }
        }
        else
        {
            m_objectiveChannel = null;
        }
    }

    /// <summary>
    /// Creates the card in the container, marks it as a dealer card and adds an even-distribution
    /// sort under the "adventure_dealer" key. It tracks the card until it is destroyed or the trial
    /// resolves.
    /// </summary>
    public Card CreateDealerCard(Card a_cardPrefab, CardContainer a_container)
    {
        Card card = Card.Create(a_cardPrefab, a_container, true);
        card.SetMark(CardManager.Instance.DealerCardMark);

        CardSortMethodEvenlyDistribute sortMethod = card.gameObject.AddComponent<CardSortMethodEvenlyDistribute>();
        sortMethod.Set("adventure_dealer", true);

        m_dealerCardInstances.Add(card);
        card.OnDestroyed += OnDealerCardDestroyed;

        return card;
    }

    /// <summary>
    /// Unsubscribes before removing so the handler is not left attached to a card this trial no
    /// longer tracks.
    /// </summary>
    private void OnDealerCardDestroyed(Card a_card)
    {
        a_card.OnDestroyed -= OnDealerCardDestroyed;
        m_dealerCardInstances.Remove(a_card);
    }

    /// <summary>
    /// The trial itself contributes no keywords and no nested validatables.
    /// </summary>
    public IEnumerable<Keyword> Keywords
    {
        get { return Enumerable.Empty<Keyword>(); }
    }

    public IEnumerable<IValidatable> Validatables
    {
        get { return Enumerable.Empty<IValidatable>(); }
    }

    /// <summary>
    /// Pool coverage is checked only for an outcome type with no resolvable bespoke link, since a
    /// bespoke outcome replaces the pool.
    /// </summary>
    public void Validate(UnityEngine.Object a_context, System.Action<UnityEngine.Object, string> a_failCallback)
    {
        TrialOutcome successOutcomeBespoke = m_successOutcomeLink.Resolve();
        if (successOutcomeBespoke == null)
        {
            ValidateOutcomePool(SuccessOutcomePrefabPool, "Success", a_context, a_failCallback);
        }

        TrialOutcome failureOutcomeBespoke = m_failureOutcomeLink.Resolve();
        if (failureOutcomeBespoke == null)
        {
            ValidateOutcomePool(FailureOutcomePrefabPool, "Failure", a_context, a_failCallback);
        }
    }

    /// <summary>
    /// Collects every difficulty covered by the pool's MinDifficulty..MaxDifficulty ranges and
    /// reports the uncovered levels in 0..MaxDifficulty once, sorted. For example, ranges 0-3 and
    /// 5-5 report "{ 4 6 7 8 9 }". An empty pool is not checked, and a range with Min above Max
    /// covers nothing.
    /// </summary>
    public static void ValidateOutcomePool(List<TrialOutcomeLink> a_outcomePool, string a_label, UnityEngine.Object a_context, System.Action<UnityEngine.Object, string> a_failCallback)
    {
        if (a_outcomePool.Count > 0)
        {
            //Get difficulty
            List<int> handledDifficulties = new List<int>();
            for (int i = 0; i < a_outcomePool.Count; i++)
            {
                TrialOutcome trialOutcome = a_outcomePool[i].Resolve();
                if (trialOutcome != null)
                {
                    // A single-level range adds just that level, which is the same result the loop
                    // below would give.
                    if (trialOutcome.MinDifficulty == trialOutcome.MaxDifficulty)
                    {
                        handledDifficulties.Add(trialOutcome.MinDifficulty);
                    }
                    else
                    {
                        for (int j=trialOutcome.MinDifficulty; j<=trialOutcome.MaxDifficulty; j++)
                        {
                            handledDifficulties.Add(j);
                        }
                    }
                }
            }

            List<int> unhandledDifficulties = new List<int>();
            for (int i = 0; i <= MaxDifficulty; i++)
            {
                if (!handledDifficulties.Contains(i) && !unhandledDifficulties.Contains(i))
                {
                    unhandledDifficulties.Add(i);
                }
            }
            if (unhandledDifficulties.Count > 0)
            {
                unhandledDifficulties.Sort();
                string diffs = " {";
                for (int i = 0; i < unhandledDifficulties.Count; i++)
                {
                    diffs += " " + unhandledDifficulties[i];
                }
                diffs += " }";
                string errorString = string.Format("Trial has unhandled {0} outcome difficulties {1}", a_label, diffs);
                a_failCallback(a_context, errorString);
            }
        }
    }

    /// <summary>
    /// Yields the resolved success pool prefabs, then the failure pool prefabs, skipping links that
    /// resolve to null. Bespoke links are not included.
    /// </summary>
    public IEnumerable<ITaskHolder> GetTaskHolders()
    {
        foreach (TrialOutcomeLink successOutcomePrefabLink in m_successOutcomePrefabPool)
        {
            TrialOutcome successOutcomePrefab = successOutcomePrefabLink.Resolve();
            if (successOutcomePrefab != null)
            {
                yield return successOutcomePrefab;
            }
        }
        foreach (TrialOutcomeLink failureOutcomePrefabLink in m_failureOutcomePrefabPool)
        {
            TrialOutcome failureOutcomePrefab = failureOutcomePrefabLink.Resolve();
            if (failureOutcomePrefab != null)
            {
                yield return failureOutcomePrefab;
            }
        }
    }

    public IEnumerable<ITaskHolderProxy> GetTaskHolderProxies()
    {
        yield break;
    }

    /// <summary>
    /// The trial serves as its own stat modifier source.
    /// </summary>
    public IStatModSource StatModSource { get { return this; } }

    /// <summary>
    /// Serializable localisation keys for the boss's short name, long name and description, stored
    /// in TrialData by Save and restored by Load.
    /// </summary>
    [Serializable]
    public class BossStringData
    {
        public StringLink ShortName = new StringLink();
        public StringLink LongName = new StringLink();
        public StringLink Description = new StringLink();

        public void Save(TrialData a_trialData)
        {
            // A null link is saved as an empty key rather than as null.
            a_trialData.BossNameShortKey = ShortName == null ? string.Empty : ShortName.Key;
            a_trialData.BossNameLongKey = LongName == null ? string.Empty : LongName.Key;
            a_trialData.BossDescKey = Description == null ? string.Empty : Description.Key;
        }

        public void Load(TrialData a_trialData)
        {
            // Load writes straight into the existing links, so it expects them to be non-null, as
            // the field initialisers make them.
            ShortName.SetKey(a_trialData.BossNameShortKey, null);
            LongName.SetKey(a_trialData.BossNameLongKey, null);
            Description.SetKey(a_trialData.BossDescKey, null);
        }
    }

    /// <summary>
    /// Prefers the optional-trial count of the player's current adventure card. Otherwise it takes
    /// the count from the most recent completed adventure in the active challenge, and it returns 0
    /// when neither source exists.
    /// </summary>
    public static int LastAdventureOptionsTrialsSuccessCount
    {
        get
        {
            Player player = Player.Instance;
            if(player != null)
            {
                AdventureCard adventure = player.TrialsData.AdventureCard;
                if(adventure != null)
                {
                    return adventure.Adventure.TrackingData.CompletedOptionalTrialsCount;
                }
            }

            Challenge challenge = Challenge.Instance;
            if(challenge != null)
            {
                List<AdventureTrackingData> completedAdventures = challenge.AdventuresTrackingData.CompletedAdventures;
                if(completedAdventures.Count > 0)
                {
                    return completedAdventures[completedAdventures.Count - 1].CompletedOptionalTrialsCount;
                }
            }

            return 0;
        }
    }
}
