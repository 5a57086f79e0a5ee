/*
 * Voice is a singleton component that turns game events into voice lines and plays at most one
 * clip at a time, with at most one more queued. PostTrigger stores the trigger and its parameters
 * and asks each child VoiceGroup to evaluate, highest Precedence first, then clears them again, so
 * ActiveTrigger, ActiveParams and the frame counters mean something only during that evaluation.
 * Play stops whatever is running and starts DoPlay, which waits out a delay, runs the clip's own
 * Play coroutine, then moves on to the queued clip after a pause until nothing is left. It also
 * listens to game-state and nav-bar events, scheduling an Idle trigger after a quiet period and
 * fading the audio source's spatial blend when a level is entered or left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Voice : MonoBehaviour, IVoiceClipOwner
{
  /// <summary>
  /// Values follow declaration order starting from None = -1, so ViewCard is 0; inserting or
  /// removing a member renumbers every later one, which matters anywhere these are held as
  /// integers.
  /// </summary>
  public enum Trigger
  {
    None = -1,
    ViewCard,
    DeckBuilder,
    SaveScum,
    NewMap,
    CombatStart,
    CombatSuccess,
    CombatFailure,
    ShopStart,
    ShopPurchase,
    ShardCombine,
    TokenCollect,
    DieWounds,
    DieStarvation,
    FoodReduced,
    Starving,
    AdventureDeckbuildHistory,
    ActivateCard,
    Idle,
    Win,
    Start,
    UNUSED_CabinetSelect,
    RuleChanges,
    UNUSED_MonsterCard,
    ChanceStart,
    TokenStake,
    TokenWin,
    DeckBuilderPinned,
    UNUSED_CabinetStart,
    DieForfeit,
    AchievementUnlocked,
    UNUSED_DealerCombatDeal,
    UNUSED_DealerCombatExtra,
    UNUSED_DealerCombatEnding,
    UNUSED_DungeonChoice,
    UNUSED_DungeonSelect,
    ChanceSelect,
    UNUSED_HighScore,
    UNUSED_TokenDLC,
    TokenActivate,
    Initial,
    MaxHealthReduced,
    UNUSED_Inventory,
    UNUSED_Upgrades,
    Forfeit,
    Quit,
    EquipPrompt,
    UNUSED_Complete,
    Intro,
    UNUSED_DealerCombatSpawn,
    UNUSED_ArchetypeSelect,
    ChallengeSelect,
    EncounterComplete,
    ChallengeMap,
    UNUSED_WheelOfFateStart,
    ChallengeDeal,
    ChallengeComplete,
    UNUSED_EmpressFame,
    CompanionSpawn,
    CompanionInspire,
    CompanionRevive,
    AdventureSelectTrialsAll,
    AdventureSelectTrialsNone,
    UNUSED_CompanionExhausted,
    UNUSED_CompanionRecovered,
    UNUSED_CompanionSuccess,
    UNUSED_CompanionFailure,
    ChallengeRewards,
    ChallengeTierUnlock,
    CardBespoke,
    TokenLose,
    RecommendedDeck,
    DiceStart,
    DiceWin,
    DiceLose,
    PendulumStart,
    PendulumWin,
    PendulumLose,
    WheelStart,
    WheelWin,
    WheelLose,
    ArtifactExhausted,
    CardAddToDeck,
    FameRequirementFailed,
    FameRequirementReached,
    DeckBuilderNewMode,
    ActorReanimate,
    Anecdote,
    KallasIntro,
    KallasArenaWave1,
    KallasArenaWave2,
    KallasArenaWave3,
    KallasThroneWave1,
    KallasThroneWave2,
    KallasThroneWave3,
    DealerCompanionBadEnd,
    DealerCompanionGoodEnd,
    DealerCompanionArmorBreak,
    DealerCompanionStun,
    DealerCompanionFlavor,
    DealerCompanionVictory,
    TheWorldLoadout,
    TheWorldConfirm,
    Twitch,
    BossStairsAriadne,
    BossStairsColbjorn,
    BossStairsEstrella,
    BossStairsMalaclypse,
    AdventureStart,
    AdventureReady,
    AdventureSuccess,
    AdventureComplete,
    AdventureChoose,
    AdventureDeckbuild,
    AdventureSelectTrials,
    ChallengeScore,
    DealerEndlessIntro,
    Poison,
    ChallengeSplash,
    WallAdjacent,
    WallLayout,
    ShadowExit,
    KallasSecretGoodEnd,
    KallasSecretBadEnd,
    PendulumPleased,
    PendulumShowCowgirlToTheDoor
  }

  /// <summary>
  /// Extra wait before the new clip starts when Play cuts off a clip that was already current.
  /// </summary>
  [SerializeField]
  private float m_stopTime = 0.5f;
  /// <summary>
  /// Gap between a finished clip and the queued clip that follows it in DoPlay.
  /// </summary>
  [SerializeField]
  private float m_pauseTime = 0.75f;
  /// <summary>
  /// Seconds of staying on one valid selection before OnIdle posts the Idle trigger.
  /// </summary>
  [SerializeField]
  private float m_idleTime = 10f;
  /// <summary>
  /// Duration of the spatial blend fades started from OnGameStateEntered.
  /// </summary>
  [SerializeField]
  private float m_spacialBlendTime = 2f;
  /// <summary>
  /// Base text delay added by CalculateTextDelay, counted from the start of the clip's audio.
  /// </summary>
  [SerializeField]
  private float m_textDelay = 0.5f;
  private static Voice m_instance;
  /// <summary>
  /// Static, so it is shared by every Voice instance and outlives any one of them until OnDestroy
  /// clears it; it is used only to detect duplicate clip Ids.
  /// </summary>
  private static List<VoiceClip> m_allClips = new List<VoiceClip>();
  private List<VoiceGroup> m_groups;
  private IVoiceClip m_currentClip;
  private IVoiceClip m_queuedClip;
  private Voice.Trigger m_activeTrigger;
  private object[] m_activeParams;
  /// <summary>
  /// Set to Time.frameCount by Play and by Queue, and reset to 0 at the end of PostTrigger, so
  /// during an evaluation a nonzero value shows that a clip was started or queued in that frame.
  /// </summary>
  private int m_activePlayFrame;
  private int m_activeQueueFrame;
  private uint m_dungeonId;
  private uint m_levelId;
  /// <summary>
  /// Together with m_beforeDelayPlayTime, records the wait DoPlay is currently in and when it
  /// began, so CalculateTextDelay can work out how much of it is left.
  /// </summary>
  private float m_delayPlayTime;
  private float m_beforeDelayPlayTime;
  private AudioSource m_audioSource;
  private Coroutine m_playRoutine;
  private Coroutine m_clipPlayRoutine;
  private Coroutine m_blendRoutine;
  private Coroutine m_processTriggersRoutine;

  public static Voice Instance
  {
    get
    {
      return Voice.m_instance;
    }
  }

  public IVoiceClip CurrentClip
  {
    get
    {
      return this.m_currentClip;
    }
  }

  public IVoiceClip QueuedClip
  {
    get
    {
      return this.m_queuedClip;
    }
  }

  public Voice.Trigger ActiveTrigger
  {
    get
    {
      return this.m_activeTrigger;
    }
  }

  public object[] ActiveParams
  {
    get
    {
      return this.m_activeParams;
    }
  }

  public int ActivePlayFrame
  {
    get
    {
      return this.m_activePlayFrame;
    }
  }

  public int ActiveQueueFrame
  {
    get
    {
      return this.m_activeQueueFrame;
    }
  }

  public uint DungeonId
  {
    get
    {
      return this.m_dungeonId;
    }
  }

  public uint LevelId
  {
    get
    {
      return this.m_levelId;
    }
  }

  public AudioSource Source
  {
    get
    {
      return this.m_audioSource;
    }
  }

  /// <summary>
  /// Lazy iterator: the child VoiceClip components are looked up on the first MoveNext, not when
  /// the property is read.
  /// </summary>
  public IEnumerable<IVoiceClip> VoiceClips
  {
    get
    {
      int index = 0;
      VoiceClip[] componentsInChildren = this.GetComponentsInChildren<VoiceClip>();
      while (index < componentsInChildren.Length)
      {
        VoiceClip clip = componentsInChildren[index];
        yield return (IVoiceClip) clip;
        checked { ++index; }
      }
    }
  }

  private void Awake()
  {
    Voice.m_instance = this;
    // OrderByDescending is stable, so groups with equal Precedence keep their child order;
    // Add(VoiceGroup) keeps the same ordering rule.
    this.m_groups = ((IEnumerable<VoiceGroup>) ObjectUtils.GetChildren<VoiceGroup>(this.transform)).OrderByDescending<VoiceGroup, int>((Func<VoiceGroup, int>) (vg => vg.Precedence)).ToList<VoiceGroup>();
    this.m_audioSource = this.GetComponent<AudioSource>();
  }

  private void OnDestroy()
  {
    Voice.m_instance = (Voice) null;
    Voice.m_allClips.Clear();
  }

  private void Start()
  {
    Game game = Game.Instance;
    if (game)
    {
      game.OnGameStateExited = (Game.GameStateDelegate) Delegate.Combine((Delegate) game.OnGameStateExited, (Delegate) new Game.GameStateDelegate(this.OnGameStateExited));
      game.OnGameStateEntered = (Game.GameStateDelegate) Delegate.Combine((Delegate) game.OnGameStateEntered, (Delegate) new Game.GameStateDelegate(this.OnGameStateEntered));
    }
    UI2D ui2d = UI2D.Instance;
    if (!ui2d)
      return;
    ui2d.PrimaryNavBar.OnObjectSelected = (SelectionNavBar.SelectableDelegate) Delegate.Combine((Delegate) ui2d.PrimaryNavBar.OnObjectSelected, (Delegate) new SelectionNavBar.SelectableDelegate(this.OnObjectSelected));
    ui2d.PrimaryNavBar.OnButtonVisibilityChanged = (NavBar.ButtonVisibilityDelegate) Delegate.Combine((Delegate) ui2d.PrimaryNavBar.OnButtonVisibilityChanged, (Delegate) new NavBar.ButtonVisibilityDelegate(this.OnButtonVisibilityChanged));
  }

  private void Update()
  {
    // Runs only while an idle call is pending; once the hovered object becomes invalid,
    // OnObjectSelected cancels the call and does not schedule a new one.
    if (!this.IsInvoking("OnIdle") || UI2D.Instance.PrimaryNavBar.HoveredObject.IsValid)
      return;
    this.OnObjectSelected(UI2D.Instance.PrimaryNavBar.HoveredObject);
  }

  /// <summary>
  /// Clips on a Card object are never stored and always report true. Every other clip is appended
  /// even if its Id is already present; the return value is false only in that duplicate case.
  /// </summary>
  public static bool Add(VoiceClip a_clip)
  {
    if (a_clip.GetComponent<Card>() != null)
      return true;
    bool isNewId = true;
    for (int index = 0; index < Voice.m_allClips.Count; ++index)
    {
      if (Voice.m_allClips[index].Id == a_clip.Id)
      {
        isNewId = false;
        break;
      }
    }
    Voice.m_allClips.Add(a_clip);
    return isNewId;
  }

  public static void Remove(VoiceClip a_clip)
  {
    Voice.m_allClips.Remove(a_clip);
  }

  /// <summary>
  /// Ramps spatialBlend linearly from 1 down to 0 using unscaled time, so the fade still runs when
  /// timeScale is 0. With a 2-second fade, 0.5 s in the blend is 0.75. A blend time of 0 skips the
  /// loop and just sets the final value.
  /// </summary>
  private IEnumerator SpacialBlendOut(float a_blendTime)
  {
    float remaining = a_blendTime;
    float inverseBlendTime = 1f / a_blendTime;
    AudioSource source = this.m_audioSource;
    while (remaining > 0.0f)
    {
      source.spatialBlend = remaining * inverseBlendTime;
      remaining -= Time.unscaledDeltaTime;
      yield return null;
    }
    source.spatialBlend = 0.0f;
    this.m_blendRoutine = (Coroutine) null;
  }

  /// <summary>
  /// Mirror of SpacialBlendOut: ramps from 0 up to 1, e.g. 0.25 after 0.5 s of a 2-second fade.
  /// </summary>
  private IEnumerator SpacialBlendIn(float a_blendTime)
  {
    float remaining = a_blendTime;
    float inverseBlendTime = 1f / a_blendTime;
    AudioSource source = this.m_audioSource;
    while (remaining > 0.0f)
    {
      source.spatialBlend = 1f - remaining * inverseBlendTime;
      remaining -= Time.unscaledDeltaTime;
      yield return null;
    }
    source.spatialBlend = 1f;
    this.m_blendRoutine = (Coroutine) null;
  }

  /// <summary>
  /// Inserts after every group whose Precedence is greater than or equal to the new one, so ties go
  /// last. With precedences [5,3,3,1], adding a 3 lands at index 3, before the 1.
  /// </summary>
  public void Add(VoiceGroup a_group)
  {
    a_group.LoadFromProfile();
    int index = 0;
    while (index < this.m_groups.Count && a_group.Precedence <= this.m_groups[index].Precedence)
      checked { ++index; }
    this.m_groups.Insert(index, a_group);
  }

  /// <summary>
  /// The queued clip is dropped first, so if the current clip also belongs to this group, what
  /// plays next is a surviving queued clip or nothing at all.
  /// </summary>
  public void Remove(VoiceGroup a_group)
  {
    this.m_groups.Remove(a_group);
    Transform groupTransform = a_group.transform;
    if (this.m_queuedClip != null && ObjectUtils.HasParent(groupTransform, this.m_queuedClip.transform))
      this.m_queuedClip = (IVoiceClip) null;
    if (this.m_currentClip == null || !ObjectUtils.HasParent(groupTransform, this.m_currentClip.transform))
      return;
    if (this.m_queuedClip != null)
    {
      this.Play(this.m_queuedClip);
    }
    else
    {
      // All three coroutines are stopped before the clip itself, so DoPlay cannot advance to
      // another clip after the stop.
      if (this.m_playRoutine != null)
      {
        this.StopCoroutine(this.m_playRoutine);
        this.m_playRoutine = (Coroutine) null;
      }
      if (this.m_clipPlayRoutine != null)
      {
        this.StopCoroutine(this.m_clipPlayRoutine);
        this.m_clipPlayRoutine = (Coroutine) null;
      }
      if (this.m_processTriggersRoutine != null)
      {
        this.StopCoroutine(this.m_processTriggersRoutine);
        this.m_processTriggersRoutine = (Coroutine) null;
      }
      this.m_currentClip.Stop();
      this.m_currentClip = (IVoiceClip) null;
    }
  }

  /// <summary>
  /// While the clip's audio is playing, returns what remains of m_textDelay after audio.time.
  /// Before that, it adds the unfinished part of DoPlay's wait. Example: a 0.75 s wait that began
  /// 0.25 s ago plus a 0.5 s text delay gives 1.0. With no current clip, for example during the
  /// pause after the last clip, it returns 0.
  /// </summary>
  public float CalculateTextDelay()
  {
    if (this.m_currentClip != null)
    {
      AudioSource audio = this.m_currentClip.Audio;
      return audio.isPlaying ? Mathf.Max(0.0f, this.m_textDelay - audio.time) : Mathf.Max(0.0f, this.m_delayPlayTime - (Time.time - this.m_beforeDelayPlayTime) + this.m_textDelay);
    }
    return 0.0f;
  }

  public void OnNewLevel()
  {
    checked { ++this.m_levelId; }
  }

  public void OnNewDungeon()
  {
    checked { ++this.m_dungeonId; }
  }

  /// <summary>
  /// Without a loaded profile the trigger is ignored entirely. Afterwards the trigger, parameters
  /// and frame markers are reset so that later reads outside an evaluation see None and 0.
  /// </summary>
  public void PostTrigger(Voice.Trigger a_trigger, params object[] a_params)
  {
    if (ProfileManager.Instance == null || ProfileManager.Instance.Profile == null)
      return;
    this.m_activeTrigger = a_trigger;
    this.m_activeParams = a_params;
    this.Evaluate();
    this.m_activeTrigger = Voice.Trigger.None;
    this.m_activeParams = (object[]) null;
    this.m_activePlayFrame = 0;
    this.m_activeQueueFrame = 0;
  }

  public void Play(IVoiceClip a_clip)
  {
    if (this.m_playRoutine != null)
    {
      this.StopCoroutine(this.m_playRoutine);
      this.m_playRoutine = (Coroutine) null;
    }
    if (this.m_clipPlayRoutine != null)
    {
      this.StopCoroutine(this.m_clipPlayRoutine);
      this.m_clipPlayRoutine = (Coroutine) null;
    }
    if (this.m_processTriggersRoutine != null)
    {
      this.StopCoroutine(this.m_processTriggersRoutine);
      this.m_processTriggersRoutine = (Coroutine) null;
    }
    // The delay applies only when a clip was cut off; DoPlay then waits for whichever is larger,
    // this delay or the new clip's own Delay.
    float initialDelay = 0.0f;
    if (this.m_currentClip != null)
    {
      this.m_currentClip.Stop();
      initialDelay = this.m_stopTime;
    }
    this.m_currentClip = a_clip;
    // Play discards any queued clip, so a Queue made before a Play is lost.
    this.m_queuedClip = (IVoiceClip) null;
    this.m_activePlayFrame = Time.frameCount;
    this.m_playRoutine = this.StartCoroutine(this.DoPlay(initialDelay));
  }

  /// <summary>
  /// Replaces any previously queued clip and does not start playback; the clip is taken up only
  /// when a running DoPlay loop finishes its current clip, or when Remove hands it to Play.
  /// </summary>
  public void Queue(IVoiceClip a_clip)
  {
    this.m_queuedClip = a_clip;
    this.m_activeQueueFrame = Time.frameCount;
  }

  public void ProcessTriggers(VoiceClipTriggers a_clipTriggers, AudioSource a_audio)
  {
    if (this.m_processTriggersRoutine != null)
    {
      this.StopCoroutine(this.m_processTriggersRoutine);
      this.m_processTriggersRoutine = (Coroutine) null;
    }
    this.m_processTriggersRoutine = this.StartCoroutine(this.DoProcessTriggers(a_clipTriggers, a_audio));
  }

  /// <summary>
  /// The first yield lets the source's time move forward. Each frame, triggers whose Time lies in
  /// [previousTime, currentTime) fire in array order; the first one outside that window waits for
  /// the next frame. For times 0.2 and 0.5, a first window of 0 to 0.3 fires the first, and a later
  /// window of 0.3 to 0.6 fires the second.
  /// </summary>
  private IEnumerator DoProcessTriggers(VoiceClipTriggers a_triggers, AudioSource a_source)
  {
    yield return null;
    float previousTime = 0.0f;
    float currentTime = a_source.time;
    VoiceClipTriggers.Trigger[] triggers = a_triggers.Triggers;
    Dealer dealer = Dealer.Instance;
    if (dealer == null)
      yield break;
    int index = 0;
    while (index < a_triggers.Triggers.Length)
    {
      float triggerTime = triggers[index].Time;
      if (triggerTime >= previousTime && triggerTime < currentTime)
      {
        // Animations are played only while the dealer is in its Idle sub-tag, so a trigger that
        // falls during another animation is consumed without effect.
        if (dealer && dealer.IsInSubTag("Idle"))
          dealer.PlayAnimation(triggers[index].Name);
        ++index;
      }
      else
      {
        previousTime = currentTime;
        yield return null;
        currentTime = a_source.time;
      }
    }
    AudioClip clip = a_source.clip;
    // After the last trigger, waits for the rest of the clip, or not at all if there is no clip,
    // before returning the dealer to a random idle.
    float remainingTime = !(clip != null) ? 0.0f : clip.length - a_source.time;
    yield return new WaitForSeconds(remainingTime);
    if (dealer && dealer.IsInSubTag("Idle"))
      dealer.PlayAnimation("Idle_Random");
    this.m_processTriggersRoutine = (Coroutine) null;
  }

  /// <summary>
  /// Runs in precedence order; the Unity truthiness check skips entries whose group has been
  /// destroyed.
  /// </summary>
  private void Evaluate()
  {
    for (int index = 0; index < this.m_groups.Count; ++index)
    {
      VoiceGroup group = this.m_groups[index];
      if (group)
        group.Evaluate();
    }
  }

  private void LoadFromProfile()
  {
    for (int index = 0; index < this.m_groups.Count; ++index)
      this.m_groups[index].LoadFromProfile();
  }

  private void OnObjectSelected(UISelectable a_selectable)
  {
    this.CancelInvoke();
    // The pending idle call is always cancelled first. It is re-armed only for a valid selectable
    // that has no GameState parent while the nav bar's controls are not all hidden.
    if (!(a_selectable != null && a_selectable.IsValid) || !(ObjectUtils.GetParent<GameState>(a_selectable.transform.parent) == null) || UI2D.Instance.PrimaryNavBar.AllControlsHidden)
      return;
    this.Invoke("OnIdle", this.m_idleTime);
  }

  private void OnButtonVisibilityChanged(NavBar a_navBar)
  {
    this.OnObjectSelected(UI2D.Instance.PrimaryNavBar.HoveredObject);
  }

  private void OnGameStateExited(GameState a_gameState)
  {
    // Reloads every group's profile data when leaving the start state.
    if (a_gameState is GameState_Start)
      this.LoadFromProfile();
    this.OnObjectSelected(!(UI2D.Instance != null) ? (UISelectable) null : UI2D.Instance.PrimaryNavBar.HoveredObject);
  }

  private void OnGameStateEntered(GameState a_state)
  {
    // Entering a level fades the voice to 2D, and leaving one fades it back to 3D; any fade
    // already running is stopped first so two fades never fight over spatialBlend.
    if (a_state is GameState_Level_In)
    {
      if (this.m_blendRoutine != null)
        this.StopCoroutine(this.m_blendRoutine);
      this.m_blendRoutine = this.StartCoroutine(this.SpacialBlendOut(this.m_spacialBlendTime));
    }
    else
    {
      if (!(a_state is GameState_Level_Out))
        return;
      if (this.m_blendRoutine != null)
        this.StopCoroutine(this.m_blendRoutine);
      this.m_blendRoutine = this.StartCoroutine(this.SpacialBlendIn(this.m_spacialBlendTime));
    }
  }

  private void OnIdle()
  {
    this.PostTrigger(Voice.Trigger.Idle);
  }

  private IEnumerator DoPlay(float a_initialDelay)
  {
    this.m_beforeDelayPlayTime = Time.time;
    this.m_delayPlayTime = Mathf.Max(a_initialDelay, this.m_currentClip.Delay);
    if (this.m_delayPlayTime > 0.0f)
      yield return new WaitForSeconds(this.m_delayPlayTime);
    // After each clip the queued clip becomes current. If none is queued, current becomes null,
    // the pause still runs, and the loop ends. Re-selecting the hovered object after the pause
    // restarts the idle timer once speech has stopped.
    while (this.m_currentClip != null)
    {
      this.m_clipPlayRoutine = this.StartCoroutine(this.m_currentClip.Play());
      yield return this.m_clipPlayRoutine;
      this.m_clipPlayRoutine = (Coroutine) null;
      this.m_currentClip = this.m_queuedClip;
      this.m_queuedClip = (IVoiceClip) null;
      this.m_beforeDelayPlayTime = Time.time;
      this.m_delayPlayTime = this.m_pauseTime;
      if (this.m_delayPlayTime > 0.0f)
        yield return new WaitForSeconds(this.m_delayPlayTime);
      if (UI2D.Instance != null)
        this.OnObjectSelected(UI2D.Instance.PrimaryNavBar.HoveredObject);
    }
    this.m_playRoutine = (Coroutine) null;
  }
}
