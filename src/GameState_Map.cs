/*
 * Runs the card-table map state. Startup may apply a queued camera transition and push the map
 * menu. A map with no layout is handled as a new dungeon: it either completes silently or starts
 * the interruptible deal. Otherwise the player returns to the map, quick-deals, or completes
 * silently. The skip button sets m_skip, which this state exposes as ITransition.Skip so that
 * WaitForSeconds waits made through this transition end early. Camera moves go through
 * TransitionCameraToMap, which applies the pending transition once.
 */
using UnityEngine;
using System.Collections;
using Fentera;
using Fentera.EnvironmentalStates;

public class GameState_Map : GameState, ITransition
{
    public enum MapCameraTransition
    {
        Default,
        DealSequence,
        Intro,
        Quick
    };

    /// <summary>
    /// Camera transition requested for the next map entry; a forced-transition Startup copies it
    /// into m_pendingTransition and resets it to Default, so each request is used once.
    /// </summary>
    public static MapCameraTransition MAP_TRANSITION;

    [SerializeField]
    private UISelectable m_skipSelectable;
    [SerializeField]
    private UISelectableGroup m_skipSelectableGroup;
    [SerializeField]
    private AnimationCurve m_dealAnimationCurve;
    [SerializeField]
    private float m_skipDelay;

    /// <summary>
    /// Set by the skip button and read through Skip; Startup clears it each time so a skip from an
    /// earlier deal does not carry over.
    /// </summary>
    private bool m_skip = false;
    public static bool FirstChallengeRun = false;
    public static bool QuickDeal;

    private MapCameraTransition m_pendingTransition = MapCameraTransition.Default;

    void Awake()
    {
        m_skipSelectable.SelectAction = (UISelectable c) => { SkipTransition(); };
    }
    
    protected override void OnEnter()
    {
        StartCoroutine(Startup());
    }

    protected override void OnExit()
    {
        // Called in challenge map manager after pins disappear
    }

    float DealSequenceEase(float a_time, float a_from, float a_to, float a_totalDuration)
    {
        // Samples the curve at the elapsed fraction; for example, a_time 1.5 with a_totalDuration
        // 3 reads the curve at 0.5.
        return m_dealAnimationCurve.Evaluate(a_time / a_totalDuration);
    }
    
    IEnumerator Startup()
    {
        CardCamera.Instance.StopCurrentBlend();
        bool transitionCameraOnIntro = false;

        MenuManager menuManager = MenuManager.Instance;

        // Without an Encounter instance, the transition and map-menu push are forced, unless this
        // is a first challenge run whose map has no layout yet.
        bool forceTransition = Encounter.Instance == null;

        if (forceTransition && ((!FirstChallengeRun) || Map.Instance.MapLayout != null)) {
            m_pendingTransition = MAP_TRANSITION;
            transitionCameraOnIntro = true;
            MAP_TRANSITION = MapCameraTransition.Default;

            // Push is retried every frame until it reports success.
            while (!MenuManager.Instance.Push(menuManager.MapMenu))
            {
                yield return null;
            }
        }

        // in case of a skipped dealing sequence
        m_skip = false;

        // If this is a standard (non-challenge) run,  hide our challenge pins
        if (!CardTableLoader.Instance.IsDefault) {
            ChallengeMap.Instance.HidePins();
        }

        ProfileManager.Instance.SetCurrentGamePresence();

        // A null layout is handled as a new dungeon: encounter histories are cleared, selection is
        // locked and every table deck is emptied before the intro.
        if (Map.Instance.MapLayout == null) {
            Encounter.DungeonEncounterHistory.Clear();
            Encounter.LevelEncounterHistory.Clear();
            Voice.Instance.OnNewDungeon();

            // Lock when doing the introduction, too
            UISelection.BlockSelection(Map.Instance.SelectableGroup);
            // Clear out any decks/spreads lingering.
            foreach (CardContainer container in DeckManager.Instance.TableDecks) {
                container.Clear();
            }

            // Handle dungeon intro
            if (FirstChallengeRun) {
                if (transitionCameraOnIntro) {
                    TransitionCameraToMap();
                }

                CardTableManager.Instance.CompleteSilentDungeon();
                yield return null;
            }
            else {
                // Dealing sequence is included in call; skip is interruptible
                StartCoroutine(CardTableManager.Instance.StartNewDungeon(this, OnDealStart));
            }
        }
        else {
            // When a layout already exists, the camera moves right away if the transition was
            // forced.
            if (transitionCameraOnIntro) {
                TransitionCameraToMap();
            }

            // Handle new level
            if (FirstChallengeRun) {
                Voice.Instance.OnNewDungeon();

                CardTableManager.Instance.CompleteSilentDungeon();
                yield return null;
            }
            else if (QuickDeal) {
                // QuickDeal is cleared here, so only one entry takes the silent quick path.
                QuickDeal = false;
                Voice.Instance.OnNewDungeon();
                
                UISelection.BlockSelection(Map.Instance.SelectableGroup);
                
                MusicManager.Instance.Replace(CardTableManager.Instance.MapMusic);

                CardTableManager.Instance.CompleteSilentDungeon();
                yield return null;
            }
            else {
                MusicManager.Instance.Replace(CardTableManager.Instance.MapMusic);

                CardTableManager.Instance.ReturnToMap();
            }
        }
    }

    void OnDealStart()
    {
        TransitionCameraToMap();
    }

    /// <summary>
    /// Applies the pending transition and resets it to Default; Intro matches no case, so no camera
    /// is added for it.
    /// </summary>
    private void TransitionCameraToMap()
    {
        switch (m_pendingTransition) {
            case MapCameraTransition.DealSequence:
                CardCamera.Instance.Add(CardCamera.Instance.MapCamera, 3.0f, 0.5f, DealSequenceEase);
                break;
            case MapCameraTransition.Default:
                CardCamera.Instance.Add(CardCamera.Instance.MapCamera);
                break;
            case MapCameraTransition.Quick:
                CardCamera.Instance.Add(CardCamera.Instance.MapCamera, 0.0f);
                break;
        }
        m_pendingTransition = MapCameraTransition.Default;
    }

    /// <summary>
    /// Bound to the skip button in Awake: locks the map, sets the Skip flag so waits made through
    /// this transition end on the next frame, and switches to map music.
    /// </summary>
    private void SkipTransition()
    {
        // Lock the map immediately. Let's say pressing skip here is enough to choose a starting cave.
        UISelection.BlockSelection(Map.Instance.SelectableGroup);

        m_skip = true;
        MusicManager.Instance.Replace(CardTableManager.Instance.MapMusic);
    }

    //--------------------------------------------------------------------------
    // ITransition Implementation
    //--------------------------------------------------------------------------
    public bool Skip
    {
        get { return m_skip; }
    }

    public IEnumerator WaitForSeconds(float a_time)
    {
        float start_time = Time.time;
        // Same frame-by-frame wait as the level-out state's, except that it ends early once
        // SkipTransition sets m_skip.
        while (!Skip && ((Time.time - start_time) < a_time))
        {
            yield return null;
        }
    }

    public bool CanProceed
    {
        get { return true; }
    }

    /// <summary>
    /// After a_delay seconds, unlocks the skip group and locks it again if TrySetGroup succeeds in
    /// making it the current group.
    /// </summary>
    IEnumerator SelectSkip(float a_delay)
    {
        yield return new WaitForSeconds(a_delay);
        UISelection.UnlockGroup(m_skipSelectableGroup);
        if(UISelection.TrySetGroup(m_skipSelectableGroup, false)) {
            UISelection.LockGroup(m_skipSelectableGroup);
        }
    }
}
