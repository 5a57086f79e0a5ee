/*
 * Runs the exit from a boss battle as a chain of coroutines. Startup pushes the default menu and
 * picks a fail menu from the player's death type. It then posts analytics, waits for level-out
 * actions, runs the OnCleanup hook and fades to black. Control passes through OnPostCleanup, or
 * straight on, to OnPostCleanupComplete, which reloads the card table, restores lights, cameras
 * and environment, pops the menus and unloads the last level scene. Last, the player's stats leave
 * combat mode, and Complete reports the death type cached in m_deathType through the static
 * OnComplete hook, which any code can set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Fentera.Cameras;
using Fentera.PostProcess;
using Fentera.EnvironmentalStates;

public class GameState_BossBattle_Out : GameState, ITransition
{
    [SerializeField]
    private Menu m_defaultMenu;

    [SerializeField]
    private AudioListener m_cardTableAudioListener;

    [SerializeField]
    private Camera m_cardTable3DUICamera;

    [SerializeField]
    private Camera m_combat3DUICamera;
    
    [SerializeField]
    private Menu m_deathWoundsMenu;

    [SerializeField]
    private Menu m_deathForfeitMenu;

    [SerializeField]
    private Transition m_blackBackgroundTransition;

    [SerializeField]
    private Transition m_bleedTransition;

    //exit stuff
    public delegate void DealerDefeatedDelegate();

    public delegate IEnumerator LevelOutDelegate();
    public delegate IEnumerator OnCleanupDelegate(ITransition a_transition);
    public delegate void OnCompleteDelegate(PlayerDeathType a_deathType);

    public static DealerDefeatedDelegate OnDealerDefeated { get; set; }

    public static OnCleanupDelegate OnCleanup { get; set; }
    public static Action<Action> OnPostCleanup { get; set; }
    public static OnCompleteDelegate OnComplete { get; set; }

    Menu m_failMenu;
    PlayerDeathType m_deathType;

    /// <summary>
    /// Worked out again from Player state on every read. Zero or negative health is checked before
    /// forfeit, so a player at 0 health who also forfeited reports Combat. This getter never
    /// returns Wounds.
    /// </summary>
    PlayerDeathType DeathType
    {
        get
        {
            if (Player.Instance.Health.Get() <= 0)
            {
                return PlayerDeathType.Combat;
            }
            else if (Player.Instance.Forfeit)
            {
                return PlayerDeathType.Forfeit;
            }
            else
            {
                return PlayerDeathType.None;
            }
        }
    }

    protected override void OnEnter()
    {
        Debug.Log("GameState_BossBattle_Out.OnEnter");

        UIInputManager.DisableCursor = true;

        StartCoroutine(Startup());
    }

    protected override void OnExit()
    {
        Debug.Log("GameState_BossBattle_Out.OnExit");

		UIInputManager.DisableCursor = false;
    }

    IEnumerator Startup()
    {
        //Stop the profile before continuing.  If we don't do this, profile helper will output 
        //a warning upon entering combat.
        if (PerformanceAnalytics.Instance)
        {
            PerformanceAnalytics.Instance.StopProfiling();
        }

        // Push is retried once per frame, and the coroutine does not move on until the default
        // menu is on the stack.
        while (!MenuManager.Instance.Push(m_defaultMenu))
        {      
            yield return null;
        }

        m_failMenu = null;

        // Cached so that the fail waits and the final OnComplete report use the value from entry,
        // even if player state changes later.
        m_deathType = DeathType;

        // Wounds shares the wounds menu with Combat. None leaves m_failMenu null, which skips the
        // fail push, the fade wait and the later fail-menu pop.
        switch (m_deathType)
        {
            case PlayerDeathType.Combat:
            case PlayerDeathType.Wounds:
                m_failMenu = m_deathWoundsMenu;
                break;
            case PlayerDeathType.Forfeit:
                m_failMenu = m_deathForfeitMenu;
                break;
        }

        if (m_failMenu != null)
        {
            while (!MenuManager.Instance.Push(m_failMenu))
            {      
                yield return null;
            }

            // These auto-show settings are paired with the SetAutoHide(false) calls in
            // OnPostCleanupComplete.
            m_blackBackgroundTransition.SetAutoShow();
            m_bleedTransition.SetAutoShow();         
        }

        if (m_deathType == PlayerDeathType.None)
        {
            Analytics.PostBossCombatSuccess();
        }
        else
        {
            Analytics.PostBossCombatFailure();
        }

        //Ideally, we'll release the player control of all action cards so that our levels can be simpler:
        PlayerController player = PlayerController.Instance;
        if (player != null)
        {
            Actor playerActor = player.GetComponent<Actor>();

            // Polls each frame until the player's actor has no running IActionLevelOut action.
            while (playerActor.GetRunningAction<IActionLevelOut>() != null)
            {
                yield return null;
            }   
        }

        if (OnCleanup != null)
        {
            // Passes this object as the ITransition, so the handler can use WaitForSeconds, Skip
            // and CanProceed below.
            yield return StartCoroutine(OnCleanup(this));
        }

        List<EquipmentCard> cards = BossBattleHelper.Instance.Cards;

        for (int i = 0; i < cards.Count; ++i)
        {
            cards[i].ClearScratchData();
        }

        // A zero duration blacks out the card table camera at once.
        m_cardTable3DUICamera.GetComponent<CameraFade>().FadeToColor(Color.black, 0.0f);

        if (m_failMenu != null)
        {
            const float kTransitionTime = 1.0f;

            float transitionTime = kTransitionTime;
            // For example, entering at Time.time 10 with the 1 second transition makes the loop
            // wait until Time.time reaches 11.
            float completeTime   = Time.time + transitionTime;

            Fentera.Cameras.PlayerCamera.Instance.CameraFadeComponent.FadeToColor(Color.black, transitionTime);

            while ((Time.time < completeTime))
            {
                yield return null;
            }

        }

        // CLEANUP
        if (OnPostCleanup != null)
        {
            // The handler is given the continuation and must invoke it. Nothing else starts
            // OnPostCleanupComplete, so the state only finishes if the handler calls back.
            OnPostCleanup(DoOnPostCleanupComplete);
        }
        else
        {
            DoOnPostCleanupComplete();
        }
    }

    private void DoOnPostCleanupComplete()
    {
        StartCoroutine(OnPostCleanupComplete());
    }

    IEnumerator OnPostCleanupComplete()
    {
        // HACK
        List<Companion> companions = CombatManager.Instance.Companions;
        for (int i = 0; i < companions.Count; ++i)
        {
            Companion companion = companions[i];
            companion.OnCleanup();
        }

        // Read again after the post-cleanup hook. This local only decides the sunset state, while
        // m_deathType still drives the fail waits and the final report.
        PlayerDeathType deathType = DeathType;

        DeckManager deckManager = DeckManager.Instance;

        yield return new WaitForSeconds(0.5f);

		if (CardCamera.Instance)
			CardCamera.Instance.UsePlayerCamera = false;

		if (m_cardTableAudioListener != null)
		{			
			m_combat3DUICamera.gameObject.SetActive(false);
			m_cardTable3DUICamera.gameObject.SetActive(true);
		}
        
        yield return null;

        Resources.UnloadUnusedAssets(); // needed for some scary ass reason

        yield return null;

        InputHintsUI.StopActiveHint();

        // stop vibration
        InControl.InputManager.ActiveDevice.Vibrate(0.0f);

        //Return to the last loaded scene, we need to do this upon "loss" cases like
        //player death, forfeiture, turn-off, as well as victory.
        IEnumerator loadRoutine = CardTableLoader.Instance.LoadRoutine();
        // Stepping the enumerator with MoveNext and yielding each Current runs the load inside
        // this coroutine. A null routine skips loading.
        if (loadRoutine != null)
        {
            while (loadRoutine.MoveNext())
            {
                yield return loadRoutine.Current;
            }
        }

        yield return null;

        Trap.LevelHasTraps = false;

        Game.Instance.TimeScale = 1.0f;

        // disable adventure lights
        LightGroup defaultLights = UI3D.Instance.DefaultLights;
        LightGroup actionLights = UI3D.Instance.ActionLights;

        if (defaultLights != null)
        {
            defaultLights.gameObject.SetActive(true);
        }

        // Unlike defaultLights, actionLights is used without a null check.
        actionLights.gameObject.SetActive(false);

        yield return null;

        UIModels uiModels = UIModels.Instance;

        if (uiModels)
        {
            uiModels.Show();
        }
        
        yield return null;

        Dealer.Instance.PlayAnimation(Dealer.Animation.Idle); // leave in a funny pose in caravan

        yield return null;

        if (CaravanEnvironmentStateManager.Instance != null)
        {
            // Sunset is set only on victory. On any loss the manager is shown in whatever state it
            // already has.
            if (deathType == PlayerDeathType.None)
            {
                CaravanEnvironmentStateManager.Instance.SetState(EnvironmentStateCaravanType.Sunset);
            }

            CaravanEnvironmentStateManager.Instance.Show();
        }

        LightingManager.Instance.Preset_CaravanOff.TriggerOff();

        yield return null;

        UI2D.Instance.UICamera.enabled = true;
        UI3D.Instance.UICamera.enabled = true;

        yield return null;
        
        // make sure bg is black
        m_cardTable3DUICamera.GetComponent<CameraFade>().FadeOut(1.0f);

        // This uses Unity's WaitForSeconds class, not this component's WaitForSeconds method, and
        // adds 3 seconds for any death type.
        if (m_deathType != PlayerDeathType.None)
        {
            yield return new WaitForSeconds(3.0f);
        }

        m_blackBackgroundTransition.SetAutoHide(false);
        m_bleedTransition.SetAutoHide(false);

        if (m_failMenu != null)
        {
            // The fail menu's priority is popped, retrying each frame, and then the death UI gets
            // 1.5 seconds to move partly off.
            while (!MenuManager.Instance.PopAll(m_failMenu.Priority))
            {      
                yield return null;
            }

            yield return new WaitForSeconds(1.5f); // wait for death UI to transition partially off
        }

        // wait for any card transitions
        while (CardCamera.Instance.IsActiveCameraBlending || deckManager.EncounterContainer.IsTransitioning())
        {      
            yield return null;
        }
        
        // The default menu is popped only after the card camera blend and the encounter
        // container's transitions have finished.
        while (!MenuManager.Instance.PopAll(m_defaultMenu.Priority))
        {      
            yield return null;
        }
        
        yield return null;

        // unload any level contents
        AsyncOperation asyncOp = SceneManager.UnloadSceneAsync(LevelManager.Instance.LastLoadedSceneName);

        while (!asyncOp.isDone)
        {
            yield return null;
        }

		//Tell the info that we left combat
		Player player = Player.Instance;
		player.SetStatsCombatMode(false);
		// Complete is passed as a callback, so OnComplete fires only when ApplyQueuedStats invokes
		// it.
		player.ApplyQueuedStats(Complete);
    }

    void Complete()
    {
        if (OnComplete != null)
        {
            OnComplete(m_deathType);
        }
    }

    /// <summary>
    /// Because Skip is always false, WaitForSeconds below ends only when the time has elapsed.
    /// </summary>
    public bool Skip
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Waits on Time.time. For example, a_time 2 started at Time.time 5 yields every frame until
    /// Time.time reaches 7.
    /// </summary>
    public IEnumerator WaitForSeconds(float a_time)
    {
        float timeStart = Time.time;
        while (!Skip && Time.time - timeStart < a_time)
        {
            yield return null;
        }
    }

    public bool CanProceed
    {
        get
        {
            return true;
        }
    }
}
