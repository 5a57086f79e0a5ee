/*
 * Runs a dice-roll minigame as a task. Setup collects the cards that listen for post-roll events
 * and deals them to the dice container. It then configures the roller, the physics bounce
 * threshold and the roll count, and starts the first roll. Each throw is run by a Turn, and its
 * result passes through a chain of event triggers; each trigger continues only from the previous
 * trigger's callback. While rolls remain and the target is unmet, the player marks dice to reroll.
 * Otherwise the final result is shown, and on Continue the settings are restored and the
 * completion events fire before EndAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fentera;
using Action = System.Action;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Dice")]
[Name("Dice Roll")]
public class DiceRollTask : ObservableTask, IMinigameTask, IKeywordOwner
{
    public delegate void DiceDelegate(DiceRollTask a_task);
    /// <summary>
    /// Invoked from Completing3 with this task, after both dice-complete events and before the
    /// camera transition out.
    /// </summary>
    public static DiceDelegate OnCompleted;

    /// <summary>
    /// Set in Setup (except on the cheat path) and cleared both in OnStop and by StaticReset
    /// through Game.OnStaticReset.
    /// </summary>
    private static DiceRollTask m_runningTask = null;

    private DiceRoller m_roller;
    /// <summary>
    /// Rolls still allowed, counting the first. OnRoll decrements it on every throw; for example, 2
    /// rerolls give 3, and after the first throw 2 remain.
    /// </summary>
    private int m_rollCount;
    /// <summary>
    /// Total of the most recent roll, mirrored into m_result by the Result setter; RefreshUI treats
    /// a value of 0 or less as no result yet.
    /// </summary>
    private int m_total;
    /// <summary>
    /// Physics.bounceThreshold as it was before Setup overrode it; Cleanup writes it back.
    /// </summary>
    private float m_revertBounceThreshold;
    /// <summary>
    /// Cards found listening for CardEventPostDiceRoll; Setup deals them to the dice container and
    /// OnLastRollComplete sends them back and empties the list.
    /// </summary>
    private List<Card> m_cards = new List<Card>();

    //use bb param to allow changing it on event
    [SerializeField, HideInInspector] public BBParameter<int> m_bonusDice = new BBParameter<int>();
    [SerializeField, HideInInspector] public BBParameter<int> m_bonusRerolls = new BBParameter<int>();
    [SerializeField, HideInInspector] public BBParameter<int> m_target = new BBParameter<int>();
    [SerializeField, HideInInspector] public BBParameter<int> m_result = new BBParameter<int>();
    /// <summary>
    /// Written by UpdateCommonSide only when bound, holding the face value shared by every active
    /// die or 0.
    /// </summary>
    [SerializeField, HideInInspector] public BBParameter<int> m_commonSide = new BBParameter<int>();

    public static DiceRollTask RunningTask
    {
        get { return m_runningTask; }
    }

    public DiceRoller Roller
    {
        get { return m_roller; }
    }

    /// <summary>
    /// Compares the blackboard result with the target, so it reflects whatever Result was last
    /// assigned.
    /// </summary>
    public bool ReachedTarget
    {
        get { return m_result.value >= m_target.value; }
    }

    protected override Menu Menu
    {
        get { return MenuManager.Instance.DiceTaskMenu; }
    }

    public int Target
    {
        get { return m_target.value; }
    }

    /// <summary>
    /// Assigning writes both m_total and the blackboard parameter, then redraws the status UI.
    /// </summary>
    public int Result
    {
        get { return m_result.value; }
        set
        {
            m_total = value;
            m_result.value = m_total; //update bb param
            RefreshUI();
        }
    }

    /// <summary>
    /// The setter redraws the status UI; OnRoll goes through it so the remaining count on screen
    /// stays current.
    /// </summary>
    public int RollCount
    {
        get { return m_rollCount; }
        set
        {
            m_rollCount = value;
            RefreshUI();
        }
    }

    public override ICameraProperties Camera
    {
        get { return CardCamera.Instance.DiceCamera; }
    }

    static void StaticReset()
    {
        m_runningTask = null;
    }

    /// <summary>
    /// Unsubscribes the static-reset handler added in Setup before the base stop runs.
    /// </summary>
    protected override void OnStop()
    {
        m_runningTask = null;

        Game.OnStaticReset -= StaticReset;
        base.OnStop();
    }

    #region Setup

    protected override IEnumerator Setup()
    {
        // Cheat path: setting the result to the target makes ReachedTarget true, and the task ends
        // without dealing cards, touching physics or setting the static reference.
        if (DebugMenu_Cheats.DiceCheat == true)
        {
            m_result.value = m_target.value;
            EndAction();
            yield break;
        }

        //set static reference
        m_runningTask = this;

        Game.OnStaticReset += StaticReset;

        //deal all cards to container
        DeckManager.Instance.HidePlayerHand(false, true);

        //find cards for this task
        var listeners = EventManager.GetListeners(typeof(CardEventPostDiceRoll));
        // Cleared first so only this run's cards are dealt; a listener counts only if it is a
        // CardEventListener whose object also has a Card component.
        m_cards.Clear();
        for (int i = 0; i < listeners.Count; i++)
        {
            var cardListener = listeners[i] as CardEventListener;
            if (cardListener != null)
            {
                var card = cardListener.GetComponent<Card>();
                if (card != null)
                {
                    m_cards.Add(card);
                }
            }
        }

        for (int i = 0; i < m_cards.Count; i++)
        {
            Card.Deal(m_cards[i], DeckManager.Instance.DiceContainer, null);
        }

        //set roller
        var diceGame = CardTable.Instance.DiceGame;
        m_roller = diceGame.DiceRoller;

        diceGame.EnableSideColliders();
        
        // Saved before the roller's threshold replaces it at the next physics assignment.
        m_revertBounceThreshold = Physics.bounceThreshold;

        // Selection on the dice group stays blocked during setup; SelectRerollDice and
        // WaitForCleanupInput unlock it later.
        UISelection.BlockSelection(m_roller.SelectableGroup);

        Physics.bounceThreshold = m_roller.BounceThreshold;

        //roll count
        m_rollCount = Player.Instance.DiceRerolls + 1;

        //dice count
        var diceCount = Player.Instance.DiceCount;

        // Bonus dice apply only when the parameter is bound, and the clamp keeps at least one die:
        // 2 dice with a bonus of -3 give -1, clamped to 1.
        if (m_bonusDice != null && m_bonusDice.isNone == false)
        {
            diceCount = Mathf.Clamp(diceCount + m_bonusDice.value, 1, int.MaxValue);
        }

        if (m_bonusRerolls != null && m_bonusRerolls.isNone == false)
        {
            // Bonus rerolls are clamped at zero: 1 reroll makes a count of 2, and a bonus of -5
            // gives -3, clamped to 0.
            m_rollCount = Mathf.Clamp(m_rollCount + m_bonusRerolls.value, 0, int.MaxValue);
        }
       
        // Reset so the status UI shows no result until the first roll completes.
        m_total = 0;
        m_roller.Init(diceCount);

        TriggerEffect("dice_start");

        // Voice, the UI refresh and the first roll all wait for the base setup coroutine to
        // finish.
        yield return StartCoroutine(base.Setup());

        Voice.Instance.PostTrigger(Voice.Trigger.DiceStart); //voice trigger

        RefreshUI();

        FirstRoll();
    }

    void FirstRoll()
    {
        // Every active die is used on the first throw; later throws use only the dice the player
        // marked.
        foreach (var die in m_roller.ActiveDice)
        {
            die.Use = true;
        }

        // The first Turn passes OnFirstRollReady, so the dice-setup events run between the roller
        // becoming Ready and the throw; completion goes to CheckReroll.
        new Turn(m_roller, OnRoll, OnFirstRollReady, OnRollComplete).Start();
    }

    void OnFirstRollReady(Action a_callback)
    {
        Setup1(a_callback);
    }
    
    /// <summary>
    /// Triggers CardEventDiceSetup and then SimpleEventDiceSetup; the callback, which is the Turn's
    /// Roll, runs only after both have answered.
    /// </summary>
    void Setup1(Action a_callback)
    {
        EventManager.Trigger<CardEventDiceSetup>(a => { Setup2(a_callback); });
    }

    void Setup2(Action a_callback)
    {
        EventManager.Trigger<SimpleEventDiceSetup>(a => { SetupComplete(a_callback); });
    }

    void SetupComplete(Action a_callback)
    {
        a_callback();
    }

    /// <summary>
    /// Yields the up-facing value shared by all active dice. For example, faces 4, 4, 4 give 4;
    /// faces 4, 4, 2 give 0; with no active dice the result is 0.
    /// </summary>
    void UpdateCommonSide()
    {
        int commonSide = 0;

        var activeDice = m_roller.ActiveDice;

        if (activeDice.Count > 0)
        {
            commonSide = activeDice[0].GetSideValue(Vector3.up);

            for (int i = 1; i < activeDice.Count; i++)
            {
                var die = activeDice[i];

                var side = die.GetSideValue(Vector3.up);

                if (side != commonSide)
                {
                    commonSide = 0;
                    break;
                }
            }
        }

        //update bb param
        if (m_commonSide.isNone == false)
        {
            m_commonSide.value = commonSide;
        }
    }

    #endregion

    #region Roll

    void OnRoll()
    {
        RollCount -= 1;
    }

    void OnRollComplete(int a_result)
    {
        OnRollComplete(a_result, CheckReroll);
    }

    /// <summary>
    /// Public so a caller can supply its own continuation. Order: store the result, update the
    /// common side, then fire the update, post-roll card and post-roll simple events before the
    /// callback.
    /// </summary>
    public void OnRollComplete(int a_result, Action a_callback)
    {
        Result = a_result;
        UpdateCommonSide();
        OnUpdateDiceResult(a_callback);
    }

    void OnUpdateDiceResult(Action a_callback)
    {
        EventManager.Trigger<CardEventUpdateDiceResult>(a => OnRollComplete1(a_callback));
    }

    void OnRollComplete1(Action a_callback)
    {
        EventManager.Trigger<CardEventPostDiceRoll>(a => OnRollComplete2(a_callback));
    }

    void OnRollComplete2(Action a_callback)
    {
        EventManager.Trigger<SimpleEventPostDiceRoll>(a => { a_callback(); });
    }

    /// <summary>
    /// A reroll is offered only while rolls remain and the target is unmet: target 10, result 7 and
    /// one roll left offers a reroll. Use is cleared so only newly marked dice are thrown.
    /// </summary>
    void CheckReroll()
    {
        if (m_rollCount > 0 && ReachedTarget == false)
        {
            foreach (var die in m_roller.ActiveDice)
            {
                die.Use = false;
            }

            CardCamera.Instance.Add(CardCamera.Instance.DiceSelectCamera);

            DiceChooseEvents(SelectRerollDice);
        }
        else
        {
            OnLastRollComplete(m_total);
        }
    }

    /// <summary>
    /// Subscribes to marking changes and calls the handler once at once, so the reroll button
    /// matches any marks already present.
    /// </summary>
    void SelectRerollDice()
    {
        m_roller.SelectableGroup.TitleContextText = UIStrings.Instance.DiceRerollPrompt;
        m_roller.SetMarking();

        m_roller.OnMarkingsUpdated += OnDiceRollerMarkingsUpdated;
        OnDiceRollerMarkingsUpdated(m_roller);
        
        var group = m_roller.SelectableGroup;
        UISelection.UnlockGroup(group);

        // The group is locked only when it actually became the current selection.
        if (UISelection.TrySetGroup(group, false))
        {
            UISelection.LockGroup(group, null);
        }
    }

    /// <summary>
    /// Reached from the F3 Reroll button. It unsubscribes from marking updates first, then copies
    /// each die's mark into Use for the next throw.
    /// </summary>
    void BeginReroll()
    {
        m_roller.SelectableGroup.TitleContextText = null;

        m_roller.OnMarkingsUpdated -= OnDiceRollerMarkingsUpdated;

        CardCamera.Instance.Remove(CardCamera.Instance.DiceSelectCamera, 0);
        UISelection.BlockSelection(m_roller.SelectableGroup);
        
        //check if we use at least 1 die
        bool rollDice = false;

        foreach (var die in m_roller.ActiveDice)
        {
            die.Use = die.Marked;

            if (rollDice == false && die.Use == true)
            {
                rollDice = true;
            }
        }

        // With no die marked, the current total is treated as final.
        if (rollDice == true)
        {
            Roll(OnRoll, OnRollComplete);
        }
        else
        {
            OnLastRollComplete(m_total);
        }

        // Recomputes the F3 button from the marks as they now stand.
        OnDiceRollerMarkingsUpdated(m_roller);
    }

    /// <summary>
    /// A Turn with no ready hook, so the dice are thrown as soon as the roller reports Ready.
    /// </summary>
    public void Roll(Action a_onRoll, Action<int> a_onRollComplete)
    {
        var turn = new Turn(m_roller, a_onRoll, null, a_onRollComplete);
        turn.Start();
    }

    /// <summary>
    /// Called both when the rolls run out or the target is met, and when a reroll is confirmed with
    /// nothing marked.
    /// </summary>
    void OnLastRollComplete(int a_result)
    {
        //jump back cards
        for (int i = 0; i < m_cards.Count; i++)
        {
            m_cards[i].Back();
        }
        m_cards.Clear();

        //voice
        var reachedTarget = ReachedTarget; //check target reached before setting result

        Voice.Instance.PostTrigger(reachedTarget == true ? Voice.Trigger.DiceWin : Voice.Trigger.DiceLose);

        TriggerEffect("dice_end");
        TriggerEffect(reachedTarget == true ? "dice_win" : "dice_lose");

        Result = a_result;

        UpdateCommonSide();

        CardCamera.Instance.Add(CardCamera.Instance.DiceSelectCamera);

        // Card pre-choose events run before the Continue prompt appears, just as they do before
        // reroll selection.
        DiceChooseEvents(WaitForCleanupInput);
    }

    void DiceChooseEvents(Action a_callback)
    {
        EventManager.Trigger<CardEventPreDiceChoose>(a => { a_callback(); });
    }

    /// <summary>
    /// The group's default selectable becomes a Continue button whose action is Cleanup.
    /// </summary>
    void WaitForCleanupInput()
    {
        //cleanup on ok button press
        var group = m_roller.SelectableGroup;
        group.DefaultSelectable.SelectContextText = UIStrings.Instance.Continue;
        group.DefaultSelectable.SelectAction = Cleanup;

        UISelection.UnlockGroup(group);
        
        if (UISelection.TrySetGroup(group, group.DefaultSelectable, true))
        {
            UISelection.LockGroup(group, null);
            UISelection.LockHoveredObject(group);
        }
    }

    /// <summary>
    /// Undoes Setup's changes to the camera, the side colliders and the bounce threshold, then
    /// starts the completion chain.
    /// </summary>
    void Cleanup(UISelectable a_selectable)
    {
        UISelection.BlockSelection(a_selectable);
        
        CardCamera.Instance.Remove(CardCamera.Instance.DiceSelectCamera, 0);
        CardTable.Instance.DiceGame.DisableSideColliders();
        Physics.bounceThreshold = m_revertBounceThreshold;

        Completing1();
    }

    /// <summary>
    /// Completion order: CardEventDiceComplete, SimpleEventDiceComplete, then analytics and
    /// OnCompleted, then the Completing4 coroutine.
    /// </summary>
    void Completing1()
    {
        EventManager.Trigger<CardEventDiceComplete>(a => Completing2());
    }

    void Completing2()
    {
        EventManager.Trigger<SimpleEventDiceComplete>(a => Completing3());
    }

    void Completing3()
    {
        Analytics.PostDiceComplete(this);

        if (OnCompleted != null)
        {
            OnCompleted(this);
        }

        StartCoroutine(Completing4());
    }

    /// <summary>
    /// Returns the dice, hides the status and waits for the camera transition before showing the
    /// hand and clearing the roller; only then fire the post-complete events and EndAction.
    /// </summary>
    IEnumerator Completing4()
    {
        m_roller.SetReturn();

        UI2D.Instance.DiceRollStatus.Hide();

        //transition to gameplay camera
        yield return StartCoroutine(TransitionCameraOut());

        DeckManager.Instance.ShowPlayerHand(false, true);

        m_roller.Clear();

        PostComplete1();
    }
    
    void PostComplete1()
    {
        EventManager.Trigger<CardEventPostDiceComplete>(a => PostComplete2());
    }

    void PostComplete2()
    {
        EventManager.Trigger<SimpleEventPostDiceComplete>(a => Complete());
    }

    void Complete()
    {
        EndAction();
    }
    #endregion

    #region Internal

    void TriggerEffect(string a_effect)
    {
        CardTableManager.Instance.EncounterPanel.TriggerEffect(a_effect);
    }

    /// <summary>
    /// A total of 0 or less is passed as null, so before the first roll only the target and the
    /// remaining rolls are shown.
    /// </summary>
    void RefreshUI()
    {
        UI2D.Instance.DiceRollStatus.Show(m_target.value, m_total > 0 ? (int?)m_total : null, m_rollCount);
    }

    void OnDiceRollerMarkingsUpdated(DiceRoller a_diceRoller)
    {
        UpdateDiceRollerMarkings(a_diceRoller, BeginReroll);
    }

    /// <summary>
    /// Shows the F3 Reroll button, running the given action, when any active die is marked, and
    /// clears it otherwise.
    /// </summary>
    public void UpdateDiceRollerMarkings(DiceRoller a_diceRoller, Action a_rerollAction)
    {
        bool markings = false;

        foreach (var die in a_diceRoller.ActiveDice)
        {
            if (die.Marked == true)
            {
                markings = true;
                break;
            }
        }

        var navbar = UI2D.Instance.PrimaryNavBar;

        if (markings == true)
        {
            var data = new NavBarButton.Data()
            {
                Action = _ => a_rerollAction(),
                Text = UIStrings.Instance.DiceReroll
            };

            navbar.SetF3Button(data);
        }
        else
        {
            navbar.ClearF3Button();
        }
    }

    #endregion

    #region IMinigameTask, IKeywordOwner 

    public string Title
    {
        get { return "Dice Roll"; }
    }

    public IEnumerable<Keyword> Keywords
    {
        get
        {
            yield return Keyword.Dice;
        }
    }

    #endregion

    /// <summary>
    /// Handles one throw: Start subscribes to the roller's state changes and EvaluateRoll
    /// unsubscribes, so each Turn covers a single Ready, throw and result cycle.
    /// </summary>
    private class Turn
    {
        readonly DiceRoller m_roller;
        readonly Action m_onRoll;
        readonly Action<Action> m_onReady;
        readonly Action<int> m_rollCompleteCallback;

        public Turn(DiceRoller a_roller, Action a_onRoll, Action<Action> a_onReady, Action<int> a_rollCompleteCallback)
        {
            m_roller = a_roller;
            m_onRoll = a_onRoll;
            m_onReady = a_onReady;
            m_rollCompleteCallback = a_rollCompleteCallback;
        }

        public void Start()
        {
            m_roller.OnSetState += OnRollerSetState;

            m_roller.StartDice();
        }

        /// <summary>
        /// A ready hook receives Roll as its continuation, and the dice are thrown only when the
        /// hook calls it.
        /// </summary>
        void OnRollerReady()
        {
            if (m_onReady != null)
            {
                m_onReady(Roll);
            }
            else
            {
                Roll();
            }
        }

        /// <summary>
        /// The throw is requested before m_onRoll runs; in the task, m_onRoll decrements the
        /// remaining roll count.
        /// </summary>
        void Roll()
        {
            m_roller.RollDice(EvaluateRoll);

            if (m_onRoll != null)
            {
                m_onRoll();
            }
        }

        /// <summary>
        /// Aligns the dice and unsubscribes before reporting, so later Ready states no longer reach
        /// this Turn once a new Turn may start from the callback.
        /// </summary>
        void EvaluateRoll(int a_result)
        {
            m_roller.Align();

            m_roller.OnSetState -= OnRollerSetState;

            if (m_rollCompleteCallback != null)
            {
                m_rollCompleteCallback(a_result);
            }
        }

        /// <summary>
        /// Only Ready is handled; selection is blocked before the ready hook or the throw proceeds.
        /// </summary>
        void OnRollerSetState(DiceRoller.State a_state)
        {
            switch (a_state)
            {
                case DiceRoller.State.Ready:
                    UISelection.BlockSelection(m_roller.SelectableGroup);

                    OnRollerReady();
                    break;
            }
        }
    }
}
