using System.Collections;
using System.Collections.Generic;
using ParadoxNotion.Design;
using UnityEngine;
using Fentera;
using NodeCanvas.Framework;

/// <summary>
/// Runs the pendulum minigame as a chain of steps: Setup, Setup1, Setup2, SetupComplete, swing,
/// evaluate, then either a replay swing or the result, then Exit and the Complete steps. Each
/// Trigger step goes on only from its callback, once that event's listeners have handled it.
/// </summary>
[Name("Pendulum")]
[Category("Pendulum")]
public class PendulumTask : ObservableTask, IMinigameTask, IKeywordOwner
{
    #region Delegates

    public delegate void PendulumDelegate(PendulumTask a_task);

    #endregion

    #region Exposed Fields

    [SerializeField, HideInInspector] public BBParameter<ChanceType> m_chanceVar; // Receives the result of the pendulum.
    [SerializeField, HideInInspector, IncludeParseVariables] public Pendulum.Data m_pendulumData = new Pendulum.Data(); // The pendulum data. Set in the editor.

    #endregion

    #region static fields

    public static PendulumDelegate OnCompleted;
    /// <summary>
    /// Only one pendulum is tracked at a time. It is cleared both when the task stops and on a game
    /// static reset.
    /// </summary>
    private static PendulumTask m_runningTask = null;

    #endregion

    #region fields

    private Pendulum m_pendulum;
    private ICameraProperties m_nextCamera;
    private List<Card> m_cards = new List<Card>();
    private float m_allowInputTime;

    #endregion

    #region Static Properties

    public static PendulumTask RunningTask { get { return m_runningTask; } }

    #endregion

    #region Properties

    public Pendulum.PendulumDifficulty Difficulty { get { return (Pendulum.PendulumDifficulty)m_pendulumData.Difficulty; } }
    public ChanceType Result { get { return m_chanceVar.value; } set { m_chanceVar.value = value; } }
    public override ICameraProperties Camera { get { return CardCamera.Instance.PendulumCamera; } }
    protected override Menu Menu { get { return MenuManager.Instance.PendulumMenu; } }

    #endregion

    #region Unity methods

    #endregion

    #region Cleanup

    private static void StaticReset()
    {
        m_runningTask = null;
    }

    protected override void OnStop()
    {
        m_runningTask = null;
        // Unsubscribed here so handlers don't build up across runs of this task.
        Game.OnStaticReset -= StaticReset;

        base.OnStop();
    }

    #endregion

    #region Public methods

    protected override IEnumerator Setup()
    {
        // Set before the events fire so that listeners can read RunningTask.
        m_runningTask = this;
        Game.OnStaticReset += StaticReset;

        // Get all the card event listeners for this event and move them to the pendulum container.
        var eventListeners = EventManager.GetListeners(typeof(CardEventPendulumReplay));
        // Cleared in case this task instance runs again.
        m_cards.Clear();

        for (int i = 0; i < eventListeners.Count; i++)
        {
            // Listeners that are not CardEventListeners, or that have no Card, are skipped.
            var cardEventListener = eventListeners[i] as CardEventListener;

            if (cardEventListener != null)
            {
                var card = cardEventListener.GetComponent<Card>();

                if (card != null)
                {
                    m_cards.Add(card);
                }
            }
        }

        // Move the cards into the pendulum container.
        for (int i = 0; i < m_cards.Count; i++)
        {
            Card.Deal(m_cards[i], DeckManager.Instance.PendulumContainer);
        }

        DeckManager.Instance.HidePlayerHand(false, true);

        // Start preparing the camera up.
        yield return StartCoroutine(base.Setup());

        Voice.Instance.PostTrigger(Voice.Trigger.PendulumStart);

        Setup1();
    }

    #endregion

    #region Setup methods

    private void Setup1()
    {
        EventManager.Trigger<CardEventPendulumSetup>(agent => Setup2());
    }

    private void Setup2()
    {
        EventManager.Trigger<SimpleEventPendulumSetup>(agent => SetupComplete());
    }

    private void SetupComplete()
    {
        m_pendulum = CardTable.Instance.Pendulum;
        // Subscribed before Init so that a ready signal raised during Init is still caught.
        m_pendulum.OnReady += OnPendulumReady;
        m_pendulum.Init(TriggerEffect, m_pendulumData);

        // Make the beam show
        TriggerEffect("pendulum_show");
    }

    private void OnPendulumReady()
    {
        // Unsubscribed first so a later ready signal can't start another swing.
        m_pendulum.OnReady -= OnPendulumReady;
        SwingPendulum();
    }

    #endregion

    #region Tick Off methods

    private void SwingPendulum()
    {
        TriggerEffect("pendulum_swing");

        // Replaced on every swing, so a replay swing reuses the same evaluation.
        m_pendulum.SelectableGroup.DefaultSelectable.SelectAction = (selectable) => EvaluatePendulum();
        UISelection.UnlockGroup(m_pendulum.SelectableGroup);

        // The group is only locked if it could be made the current group.
        if (UISelection.TrySetGroup(m_pendulum.SelectableGroup, m_pendulum.SelectableGroup.DefaultSelectable))
        {
            UISelection.LockGroup(m_pendulum.SelectableGroup);
            UISelection.LockHoveredObject(m_pendulum.SelectableGroup);
        }

        m_pendulum.Swing();

        // Ignore the players input for a split second after the swing starts.
        m_allowInputTime = Time.realtimeSinceStartup + 0.2f;
    }

    private void EvaluatePendulum()
    {
        // Stop input calls for a split second while the arm momentum occurs.
        if (Time.realtimeSinceStartup < m_allowInputTime) return;

        // Trigger the effect of the arm hitting the stop.
        TriggerEffect("pendulum_stop");

        // Stop the pendulum from swinging
        UISelection.BlockSelection(m_pendulum.SelectableGroup);
        m_pendulum.Stop();

        // Glow on the section it lands on
        m_pendulum.GlowArm();

        // Evaluate the pendulums result, and get the best type.
        var pendulumChance = m_pendulum.Evaluate();
        var bestChance = m_pendulum.GetBestChanceType();
        // A replay is only offered when some chance type on the beam is better than the one landed
        // on.
        m_pendulum.CanPromptReplay = Pendulum.IsChanceBetter(bestChance, pendulumChance);
        // Reset before the event. CardEventPendulumReplay listeners may set it, and if none do,
        // CommenceReplay goes to the result.
        m_pendulum.Replay = null;

        // (if there are any replays) start them
        EventManager.Trigger<CardEventPendulumReplay>(a => CommenceReplay());
    }

    private void CommenceReplay()
    {
        // if there is a strip to go for then do it
        if (m_pendulum.Replay.HasValue)
        {
            m_pendulum.StopGlowArm();

            SwingPendulum();
        }
        else
        {
            OnCancelRespin();
        }
    }

    /// <summary>
    /// Evaluated again because a replay may have moved the arm.
    /// </summary>
    private void OnCancelRespin()
    {
        // Actually evaluate the pendulum and see the result
        var pendulumChance = m_pendulum.Evaluate();

        // Stop the user from actually interacting with the pendulum further.
        UISelection.BlockSelection(m_pendulum.SelectableGroup);

        // Calculate the sfx to use for the result.
        string sResultSfx = string.Empty;
        // Any other chance type leaves the string empty, so no result effect plays, but the voice
        // line below still does.
        switch (pendulumChance)
        {
            case ChanceType.Failure: sResultSfx = "failure"; break;
            case ChanceType.HugeFailure: sResultSfx = "hugefailure"; break;
            case ChanceType.Success: sResultSfx = "success"; break;
            case ChanceType.HugeSuccess: sResultSfx = "hugesuccess"; break;
        }

        // Every result other than Success or HugeSuccess gets the displeased line.
        Voice.Instance.PostTrigger(pendulumChance == ChanceType.Success || pendulumChance == ChanceType.HugeSuccess ?
            Voice.Trigger.PendulumPleased : Voice.Trigger.PendulumShowCowgirlToTheDoor);

        // Play the result sfx.
        if (!string.IsNullOrEmpty(sResultSfx))
        {
            sResultSfx = "pendulum_result_" + sResultSfx;
            TriggerEffect(sResultSfx);
            // The same effect name goes to both the encounter panel and the pendulum.
            m_pendulum.TriggerEffect(sResultSfx);
        }

        TriggerEffect("pendulum_done");

        // If no variable is bound, the result is not stored, but the flow still goes on to show
        // it.
        if (m_chanceVar != null)
        {
            m_chanceVar.value = pendulumChance;
        }
        else
        {
            Debug.LogError("PendulumTask->OnCancelRespin() - m_chanceVar has not been set! Please configure this task correctly.");
        }

        StartCoroutine(ShowResult(pendulumChance));
    }

    private IEnumerator ShowResult(ChanceType a_result)
    {
        yield return new WaitForSeconds(0.75f);

        // Highlight the result.
        m_pendulum.ShowResult(a_result, OnResultShown);

        // Stop the pendulum from moving etc
        m_pendulum.StopArm();
        m_pendulum.StopGlowArm();
    }

    private void OnResultShown()
    {
        EventManager.Trigger<CardEventPendulumResult>(a_agent => OnResultShownComplete());
    }

    private void OnResultShownComplete()
    {
        StartCoroutine(Exit());
    }

    #endregion

    #region Exit

    private IEnumerator Exit()
    {
        yield return new WaitForSeconds(0.25f);

        // Get the next task on the next connection, and work out what camera it is before starting the next.
        var observableTask = GetNextObservableTask(node as ConditionNode);
        // With no next task, the camera is null, which never equals Camera, so the extra 0.5
        // second wait applies.
        m_nextCamera = observableTask == null ? null : observableTask.Camera;

        // Wait a little longer if we are moving onto a new camera
        if (m_nextCamera != Camera)
        {
            yield return new WaitForSeconds(0.5f);
        }

        // Fire a simple event to drop out pendulum stuff. No need for cards anymore as they are done with.
        m_pendulum.OnPlayFinish();
        yield return StartCoroutine(TransitionCameraOut());

        for (int i = 0; i < m_cards.Count; i++)
        {
            // Cards go back before the list is cleared, or they would be left in the pendulum
            // container.
            m_cards[i].Back();
        }

        m_cards.Clear();

        DeckManager.Instance.ShowPlayerHand(false, true);

        Complete1();
    }

    #endregion

    #region Complete

    private void Complete1()
    {
        EventManager.Trigger<CardEventPendulumComplete>(agent => Complete2());
    }

    private void Complete2()
    {
        EventManager.Trigger<SimpleEventPendulumComplete>(agent => CompleteComplete());
    }

    private void CompleteComplete()
    {
        // Post the details of the game to analytics.
        Analytics.PostPendulumComplete(this);

        // Trigger any last minute completion stuff
        if (OnCompleted != null)
        {
            // Raised after analytics are posted and before the task ends.
            OnCompleted(this);
        }

        EndAction(true);
    }

    #endregion

    #region Utility

    /// <summary>
    /// Helper method that triggers an effect from the current encounter panel (which the cards should live in).
    /// </summary>
    /// <param name="a_effect">The effect name to be triggered</param>
	private void TriggerEffect(string a_effect)
	{
        CardTableManager.Instance.EncounterPanel.TriggerEffect(a_effect);
    }

    #endregion

    #region IMinigameTask implementation

    public string Title { get { return "Pendulum"; } }
    public IEnumerable<Keyword> Keywords
    {
        get
        {
            yield return Keyword.Pendulum;
        }
    }

    #endregion
}
