/*
 * A card that wraps a Trial and drives it through start, resolve and progress-update sequences.
 * Each sequence first asks the Trial to begin loading its encounter, deals the card to a
 * container, waits for the load, runs the trial step and then moves the card on. Equipping and
 * unequipping go through PlayerTrials, and equipped status is read from the player's trial data
 * each time. The card is also its own NodeCanvas task system, so the optional campfire-power
 * condition is checked against this card's agent and blackboard. The nested sequencable classes
 * let a sequencer run a start or resolve step only while the card is still equipped and the run
 * can continue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Serialization;

public class TrialCard : Card, IEncounterSource, IEquippableCard, ITaskHolder, ITaskSystem
{
    [SerializeField] private Trial m_trial = null;
    [SerializeField] private Fentera.Data.CardData m_cardData = null;
    [SerializeField] private string m_musicTrigger = null;
    [SerializeField] private CompanionType m_companionType;

    [SerializeField, AssetBundleLink(typeof(Encounter), "encounters", true)]
    private string m_campfirePowerEncounterPrefabLink;

    [SerializeField] private NodeCanvas.Framework.ConditionTask m_campfirePowerConditionTask;
    [SerializeField, HideInInspector] private string m_campfirePowerConditionTaskString;

    public delegate void TrialCardDelegate(TrialCard a_trialCard);
    public TrialCardDelegate OnTrialProgressUpdated;

    /// <summary>
    /// Load state handed to ResolveEncounterPrefab on every read of CampfirePowerEncounterPrefab,
    /// so each card keeps its own load state for that prefab.
    /// </summary>
    private Encounter.PrefabLoad m_encounterPrefabLoad = new Encounter.PrefabLoad();
    public Trial Trial { get { return m_trial; } }
    public CompanionType CompanionType { get { return m_companionType; } }

    protected virtual string StartSting { get { return "sting_trial_start"; } }
    protected virtual string ResolveSting { get { return "sting_trial_resolve"; } }
    protected virtual string SuccessSting { get { return "sting_trial_success"; } }
    protected virtual string FailureSting { get { return "sting_trial_failure"; } }

    #region Card BaseClass Overrides

    public override Fentera.Data.CardData CardData { get { return m_cardData; } protected set { m_cardData = value; } }
    public override CardType CardType { get { return global::CardType.Trial; } }
    public override IStringLibraryReader CardTypeString { get { return GlobalStrings.Instance.Trial; } }
    public override bool AlwaysSeen { get { return false; } }

    public string CampfirePowerEncounterPrefabLink { get { return m_campfirePowerEncounterPrefabLink; } }
    public NodeCanvas.Framework.ConditionTask CampfirePowerConditionTask { get { return m_campfirePowerConditionTask; } set { m_campfirePowerConditionTask = value; }}
    public Encounter CampfirePowerEncounterPrefab { get { return Encounter.ResolveEncounterPrefab(CampfirePowerEncounterPrefabLink, m_encounterPrefabLoad, this); } }

    /// <summary>
    /// The power is usable only when a prefab link is set, and the condition task is either absent
    /// or passes; a missing task counts as passing.
    /// </summary>
    public bool CanUseCampfirePower
    {
        get
        {
            if (AssetBundleLinkAttribute.IsNull(CampfirePowerEncounterPrefabLink))
                return false;

            // The condition is evaluated with this card as agent (Agent.Make), the base
            // Blackboard, and null nested blackboards, as the ITaskSystem members below supply.
            if (m_campfirePowerConditionTask != null && m_campfirePowerConditionTask.CheckCondition(agent, blackboard, nestedBlackboards) == false)
                return false;

            return true;
        }
    }

    /// <summary>
    /// Yields the success outcome trait and then the failure outcome trait; nothing is yielded when
    /// the trial is null, and each outcome is skipped on its own if absent.
    /// </summary>
    public override IEnumerable<CardTrait> ExternalCardTraits
    {
        get
        {
            if (m_trial != null)
            {
                if (m_trial.SuccessOutcome != null)
                    yield return m_trial.SuccessOutcome.CardTrait;

                if (m_trial.FailureOutcome != null)
                    yield return m_trial.FailureOutcome.CardTrait;
            }
        }
    }

    protected override IEnumerable<ITaskHolder> EnumerateTaskHolders()
    {
        foreach (ITaskHolder taskHolder in base.EnumerateTaskHolders())
            yield return taskHolder;

    }

    protected override IEnumerable<ITaskHolderProxy> EnumerateTaskHolderProxies()
    {
        foreach (ITaskHolderProxy taskHolderProxies in base.EnumerateTaskHolderProxies())
            yield return taskHolderProxies;

    }

    protected override IEnumerable<ICardHolderProxy> EnumerateCardHolderProxies()
    {
        foreach (ICardHolderProxy cardHolderProxy in base.EnumerateCardHolderProxies())
            yield return cardHolderProxy;
    }

    protected override void Awake()
    {
        base.Awake();
        // Runs after base.Awake so the campfire condition task already has this card as its owner
        // system before anything checks CanUseCampfirePower.
        SendTaskOwnerDefaults();
    }

    public override Fentera.Data.CardData Save()
    {
        // Wraps the base card data in a TrialCardData so the saved record carries the trial card
        // type.
        Fentera.Data.CardData cardData = new Fentera.Data.TrialCardData(base.Save());
        return cardData;
    }

    public override void UpdateTraitBBFields()
    {
        base.UpdateTraitBBFields();

        if (m_trial != null)
        {
            m_trial.UpdateTraitBBFields();
        }
    }

    public override void ReleaseFromPlayer(CardContainer a_targetContainer, System.Action<Card> a_callback)
    {
        // Only an equipped card leaving for some container other than the player's trial deck is
        // unequipped through PlayerTrials; the callback is adapted to take the trial card back as
        // a Card.
        if (IsEquipped && a_targetContainer != DeckManager.Instance.PlayerTrialDeck)
        {
            PlayerTrials.EquipData equipData = new PlayerTrials.EquipData()
            {
                Card = this,
                TargetContainer = a_targetContainer,
                Callback = (trialCard) =>
                {
                    a_callback((Card)trialCard);
                },
            };

            PlayerTrials.Unequip(equipData);
        }
        else
        {
            base.ReleaseFromPlayer(a_targetContainer, a_callback);
        }
    }

    protected override void OnActivate(System.Action<Card> a_callback)
    {
        // Three cases: an uninitialised trial just ends activation, an initialised but unequipped
        // one starts its encounter load and equips, and an already equipped one just ends
        // activation.
        if (Trial.IsInitialised == false)
        {
            EndActivate(a_callback);
        }
        else if (IsEquipped == false)
        {
            Trial.StartEncounterLoad();
            OnActivate_Equip(a_callback);
        }
        else
        {
            EndActivate(a_callback);
        }
    }

    protected virtual void OnActivate_Equip(System.Action<Card> a_callback)
    {
        // Equipping targets the player's trial deck, and activation only ends once PlayerTrials
        // reports the equip done.
        PlayerTrials.EquipData equipData = new PlayerTrials.EquipData()
        {
            Card = this,
            TargetContainer = DeckManager.Instance.PlayerTrialDeck,
            Callback = (trialCard) =>
            {
                EndActivate(a_callback);
            },
        };

        PlayerTrials.Equip(equipData);
    }

    public Fentera.Data.TrialData SaveTrial()
    {
        return Trial.Save();
    }

    public void LoadTrial(Fentera.Data.TrialData a_trialData)
    {
        Trial.Load(a_trialData);
    }

    /// <summary>
    /// Init runs only after the encounter load finishes; the caller's callback is passed straight
    /// to Trial.Init.
    /// </summary>
    public void RunTrialInit(int a_difficulty, System.Action<Trial, TrialCard> a_callback)
    {
        Trial.StartEncounterLoad();
        Trial.WaitForEncounterLoad(() => 
        {
            Trial.Init(this, a_difficulty, a_callback);
        });
    }
        
    /// <summary>
    /// The load is started before the deal, so it can proceed while the card moves to the encounter
    /// container; the wait step only begins once the deal callback fires.
    /// </summary>
    public void RunTrialStart(System.Action a_callback)
    {
        Trial.StartEncounterLoad();

        Card.DealData startData = new Card.DealData()
        {
            Card = this,
            ToContainer = DeckManager.Instance.EncounterContainer,
            Callback = (card, container) =>
            {
                RunTrialStart_Wait(a_callback);
            },
        };

        Deal(startData);
    }

    void RunTrialStart_Wait(System.Action a_callback)
    {
        Trial.WaitForEncounterLoad(() => 
        {
            RunTrialStart_Begin(a_callback);
        });
    }

    void RunTrialStart_Begin(System.Action a_callback)
    {
        RunTrialStart_OnBegin((trial, trialCard) =>
        {
            RunTrialStart_Complete(a_callback);
        });
    }

    protected virtual void RunTrialStart_OnBegin(System.Action<Trial, TrialCard> a_callback)
    {
        TriggerSting(StartSting);
        TriggerMusic();
        // The stored callback reaches RunTrialStart_Complete through the wrapper in
        // RunTrialStart_Begin, which drops the trial and card arguments.
        Trial.StartTrial(this, true, a_callback);
    }

    protected virtual void RunTrialStart_Complete(System.Action a_callback)
    {
        // Ending music here pairs with TriggerMusic in RunTrialStart_OnBegin.
        TriggerMusicEnd();
        Card.DealData dealData = new Card.DealData()
        {
            Card = this,
            ToContainer = DeckManager.Instance.PlayerTrialDeck,
        };

        // This deal has no callback, so a_callback runs right after the deal is requested, not
        // after the card reaches the player's trial deck.
        Deal(dealData);
        a_callback();
    }

    public void RunTrialResolve(System.Action a_callback)
    {
        // Subscribed for the whole resolve so any status set during it plays the matching outcome
        // sting; RunTrialResolve_Complete removes it, and skipping that removal would stack
        // handlers and repeat stings on later runs.
        Trial.OnStatusSet += OnTrialStatusSet;

        Trial.StartEncounterLoad();

        Card.DealData startData = new Card.DealData()
        {
            Card = this,
            ToContainer = DeckManager.Instance.DisplayContainer,
            Callback = (card, container) =>
            {
                RunTrialResolve_Wait(a_callback);
            },
        };

        Deal(startData);        
    }

    void RunTrialResolve_Wait(System.Action a_callback)
    {
        Trial.WaitForEncounterLoad(() =>
        {
            RunTrialResolve_Begin(a_callback);
        });
    }

    void RunTrialResolve_Begin(System.Action a_callback)
    {
        TriggerSting(ResolveSting);
        TriggerMusic();

        Trial.Resolve(this, (trial, trialCard) =>
        {
            RunTrialResolve_Complete(trial, trialCard, a_callback);
        });
    }

    void RunTrialResolve_Complete(Trial a_trial, TrialCard a_trialCard, System.Action a_callback)
    {
        // Unsubscribe first, so status changes after this point play no sting.
        Trial.OnStatusSet -= OnTrialStatusSet;

        TriggerMusicEnd();

        Card.DealData discardData = new Card.DealData()
        {
            Card = a_trialCard,
        };

        // Discards the card that Trial.Resolve passed back, then notifies listeners, runs the
        // voice hook and finally the caller's callback, in that order.
        Card.Discard(discardData);

        if (OnTrialProgressUpdated != null)
            OnTrialProgressUpdated(a_trialCard);

        PostResolveVoiceTrigger(a_trial);

        a_callback();
    }

    /// <summary>
    /// Empty hook that runs after a resolve, once the card is discarded and listeners are notified;
    /// subclasses can override it.
    /// </summary>
    protected virtual void PostResolveVoiceTrigger(Trial a_trial)
    {

    }

    /// <summary>
    /// Unlike start and resolve, no deal happens here: the card stays where it is while the load is
    /// awaited and progress is updated.
    /// </summary>
    public void RunTrialUpdateProgress(System.Action a_callback)
    {
        Trial.OnStatusSet += OnTrialStatusSet;
        Trial.StartEncounterLoad();
        Trial.WaitForEncounterLoad(() =>
        {
            RunTrialUpdateProgress_Begin(a_callback);
        });
    }

    void RunTrialUpdateProgress_Begin(System.Action a_callback)
    {
        Trial.UpdateProgress(this, (trial, trialCard) =>
        {
            RunTrialUpdateProgress_Complete(trial, trialCard, a_callback);
        });
    }

    void RunTrialUpdateProgress_Complete(Trial a_trial, TrialCard a_trialCard, System.Action a_callback)
    {
        // Same removal as in the resolve path, matching the subscription in
        // RunTrialUpdateProgress.
        Trial.OnStatusSet -= OnTrialStatusSet;

        if (OnTrialProgressUpdated != null)
            OnTrialProgressUpdated(a_trialCard);

        a_callback();
    }

    void OnTrialStatusSet(Trial a_trial, Trial.StatusType a_status)
    {
        TriggerOutcomeSting(a_status);
    }

    public void ExecuteTrialOutcome(System.Action<TrialOutcome> a_callback)
    {
        Trial.ExecuteOutcome(this, a_callback);
    }

    protected void TriggerMusic()
    {
        // An empty or null music trigger disables both the start and the stop effect, so stop is
        // never sent without a start.
        if (!string.IsNullOrEmpty(m_musicTrigger))
            TriggerEffect(m_musicTrigger);
    }

    protected void TriggerMusicEnd()
    {
        if (!string.IsNullOrEmpty(m_musicTrigger))
            TriggerEffect("encounter_music_stop");
    }

    /// <summary>
    /// Only Success and Failure map to a sting; any other status leaves the string empty and
    /// nothing fires, as does a subclass that returns an empty sting name.
    /// </summary>
    public void TriggerOutcomeSting(Trial.StatusType a_outcomeType)
    {
        string stingTrigger = string.Empty;

        if (a_outcomeType == Trial.StatusType.Success)
        {
            stingTrigger = SuccessSting;
        }
        else if (a_outcomeType == Trial.StatusType.Failure)
        {
            stingTrigger = FailureSting;
        }

        if (!string.IsNullOrEmpty(stingTrigger))
        {
            TriggerSting(stingTrigger);
        }
    }
    #endregion

    #region IEquippableCard Implementation
    /// <summary>
    /// Computed on each read from the player's trial data, so it follows equip and unequip calls
    /// without any cached flag.
    /// </summary>
    public bool IsEquipped { get { return Trials.Contains(Player.Instance.TrialsData, this); } }
    public bool IsReserved { get { return false; } }

    public override IEnumerable<Keyword> Keywords
    {
        get
        {
            foreach (Keyword keyword in base.Keywords)
                yield return keyword;

            // Checks only that the link string is non-empty; the condition task does not affect
            // whether the keyword appears.
            if (string.IsNullOrEmpty(m_campfirePowerEncounterPrefabLink) == false)
                yield return Keyword.s_ActivatableCampfirePower;
        }
    }
    #endregion

    #region Encounter Sequencables

    /// <summary>
    /// Begin stores the sequencer's callback and runs the encounter, and OnStartEncounterComplete
    /// invokes it, so Begin must be called first or m_callback is null.
    /// </summary>
    public abstract class EncounterSequencable : ISequencable
    {
        TrialCard m_trialCard;
        System.Action m_callback;

        public EncounterSequencable(TrialCard a_card) { m_trialCard = a_card; }

        protected abstract void RunEncounter(TrialCard a_card, System.Action a_callback);

        protected void OnStartEncounterComplete()
        {
            m_callback();
        }

        #region ISequencable members
        public void Begin(System.Action a_callback)
        {
            m_callback = a_callback;
            RunEncounter(m_trialCard, OnStartEncounterComplete);
        }

        /// <summary>
        /// A step is skipped when the player can no longer continue the run or the card has been
        /// unequipped since it was queued.
        /// </summary>
        public virtual bool IsValid()
        {
            if (!Player.Instance.CanContinueRun()) return false;
            if (!m_trialCard.IsEquipped) return false;
            return true;
        }
        #endregion
    }

    public class StartEncounterSequencable : EncounterSequencable
    {
        public StartEncounterSequencable(TrialCard a_card) : base(a_card) { }
        protected override void RunEncounter(TrialCard a_card, System.Action a_callback)
        {
            a_card.RunTrialStart(a_callback);
        }
    }

    public class ResolveEncounterSequencable : EncounterSequencable
    {
        public ResolveEncounterSequencable(TrialCard a_card) : base(a_card) { }
        protected override void RunEncounter(TrialCard a_card, System.Action a_callback)
        {
            a_card.RunTrialResolve(a_callback);
        }
    }
    #endregion

    #region IValidatable Implementation
    public override IEnumerable<IValidatable> Validatables
    {
        get
        {
            foreach (IValidatable validatable in base.Validatables)
                yield return validatable;
        }
    }

    public override void Validate(UnityEngine.Object a_context, System.Action<UnityEngine.Object, string> a_failCallback = null)
    {
        base.Validate(a_context, a_failCallback);

        // A missing trial is reported only through the fail callback; with no callback the check
        // is silent.
        if (m_trial == null)
        {
            string errorMessage = "TrialCard is missing a trial";
            if (a_failCallback != null)
                a_failCallback(a_context, errorMessage);
        }
    }
    #endregion

    #region ITaskSystem Implementation
    /// <summary>
    /// Yields at most one task, the campfire condition, so SendTaskOwnerDefaults binds only that
    /// task.
    /// </summary>
    public IEnumerable<Task> Tasks
    {
        get
        {
            if (m_campfirePowerConditionTask != null)
            {
                yield return m_campfirePowerConditionTask;
            }
        }
    }

    public Agent agent
    {
        get { return Agent.Make(this); }
    }

    public IBlackboard blackboard
    {
        get { return Blackboard; }
    }

    /// <summary>
    /// Null nested blackboards and zero elapsed time are what the campfire condition check receives
    /// from this system.
    /// </summary>
    public List<IBlackboard> nestedBlackboards
    {
        get { return null; }
    }

    public float elapsedTime
    {
        get { return 0; }
    }

    public UnityEngine.Object baseObject
    {
        get { return this; }
    }

    public void SendTaskOwnerDefaults()
    {
        foreach (Task task in Tasks)
        {
            task.SetOwnerSystem(this);
        }
    }

    /// <summary>
    /// Null event data is ignored; the message is sent only when the agent is not null, and
    /// DontRequireReceiver keeps it from logging an error when no component handles OnCustomEvent.
    /// </summary>
    public void SendEvent(EventData eventData)
    {
        if (eventData != null)
        {
            Agent thisAgent = this.agent;
            if (!thisAgent.IsNull)
            {
                this.agent.gameObject.SendMessage("OnCustomEvent", eventData, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
    #endregion

    #region Serialization
    public override void OnAfterDeserialize()
    {
        base.OnAfterDeserialize();

        // With no stored JSON, the serialized task field is left as it is.
        if (string.IsNullOrEmpty(m_campfirePowerConditionTaskString))
            return;

        // When runtime optimisations are on and the instance ID is positive, the JSON is not
        // parsed and the existing task field is kept.
        if (JSONSerializer.RuntimeOptimisations == true && GetInstanceID() > 0)
            return;

        m_campfirePowerConditionTask = JSONSerializer.Deserialize<NodeCanvas.Framework.ConditionTask>(m_campfirePowerConditionTaskString);
    }

    public override void OnBeforeSerialize()
    {
        base.OnBeforeSerialize();
    }
    #endregion
}
