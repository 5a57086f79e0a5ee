/*
 * Opens and closes the pause menu in response to UI input and mirrors that in the game state,
 * cursor, music and menu stack. OnInputButton handles the Pause button: it opens the menu when it
 * is closed and a profile is loaded, and closes it when it is open. Closing runs as a coroutine
 * that waits for the pause menu's own close routine before SetState(Closed). SetState is the
 * single place that pushes or pops the menu and music and swaps the cursor flag, so opening and
 * closing must stay paired through it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fentera.Settings;
using IEnumerator = System.Collections.IEnumerator;
using Type = System.Type;

public class PauseMenuManager : MonoBehaviour
{
    // fields

    [SerializeField]
    private PauseMenu m_pauseMenu = null;

    // members

    public PauseMenuManager.StateType CurrentState { get {
        return this.m_state;
    }}

    /// <summary>
    /// Only ever holds Closed or Pause, because SetState rewrites a Settings request to Pause.
    /// </summary>
    private StateType m_state = StateType.Closed;
    /// <summary>
    /// Cursor-disable flag captured when the menu opens and restored when it closes.
    /// </summary>
    private bool m_previousDisabledCursor = false;

    void Start()
    {
        // The event is static, so the matching removal in OnDestroy keeps a destroyed manager from
        // being called.
        UIInputManager.OnInputButton += OnInputButton;
    }

    void OnDestroy()
    {
        UIInputManager.OnInputButton -= OnInputButton;
    }

    void OnInputButton(InputButton a_inputButton)
    {
        // Ignore buttons while a key is being rebound, so the pause key itself can be bound.
        if (Fentera.InputManager.Instance.IsListeningForBinding)
            return;

        if (a_inputButton == InputButton.Pause)
        {
            // Opening needs a loaded profile; the cursor is confined only if the control settings
            // ask for it.
            if (m_state == StateType.Closed && ProfileManager.Instance != null
                && ProfileManager.Instance.IsProfileLoaded == true)
            {
                if (SettingsManager.Instance)
                {
                    Cursor.lockState = SettingsManager.Instance.ControlSettings.ConfineCursorToWindow
                        ? CursorLockMode.Confined
                        : CursorLockMode.None;
                }
                else
                {
                    Cursor.lockState = CursorLockMode.None;
                }

                this.SetState(StateType.Pause);
            }
            else if (m_state == StateType.Pause && MenuManager.Instance.CheckPriority(m_pauseMenu.Menu.Priority))
            {
                // Reached only when MenuManager's CheckPriority accepts the pause menu's priority.
                this.ClosePauseMenu();
            }
        }
    }

    private void ClosePauseMenu()
    {
        base.StartCoroutine(this.DoCloseMenu());
    }

    private IEnumerator DoCloseMenu()
    {
        // Waiting here lets the menu finish closing before state, music and cursor are restored.
        yield return base.StartCoroutine(m_pauseMenu.DoCloseMenu());

        // Saves only when PauseMenuControlRebind.REQUIRES_SAVE is set and a profile collection
        // exists.
        if (PauseMenuControlRebind.REQUIRES_SAVE && ProfileManager.Instance != null && ProfileManager.Instance.ProfileCollection != null)
        {
            ProfileManager.Instance.SaveAsync();
        }

        this.SetState(StateType.Closed);
    }

    /// <summary>
    /// Game states in which the pause menu may not be opened.
    /// </summary>
    private bool IsValidGameState(GameState a_gameState)
    {
        return !(a_gameState is GameState_Level_Out)
            && !(a_gameState is GameState_EndCredits)
            && !(a_gameState is GameState_Init)
            && !(a_gameState is GameState_Profile);
    }

    public void SetState(StateType a_state)
    {
        if (a_state == m_state)
            return;

        // These guards apply only when leaving Closed, so closing is never blocked by them.
        if (m_state == StateType.Closed && !this.IsValidGameState(Game.Instance.ActiveGameState))
            return;

        if (m_state == StateType.Closed && MenuManager.Instance.IsTransitioning)
            return;

        if (a_state == StateType.Closed)
        {
            UIManager.Instance.TriggerEffect("pause_close");
            UIInputManager.DisableCursor = m_previousDisabledCursor;
            MusicManager.Instance.Pop(null);
            MenuManager.Instance.PopAll(m_pauseMenu.Menu.Priority);
        }
        else if (a_state == StateType.Pause || a_state == StateType.Settings)
        {
            // A Settings request opens the same menu as Pause, with SkipToSettings set, and is
            // stored as Pause.
            bool skipToSettings = a_state == StateType.Settings;

            if (skipToSettings)
            {
                a_state = StateType.Pause;

                m_pauseMenu.SkipToSettings = skipToSettings;
            }

            // If the menu stack refuses the push, nothing else changes and m_state stays as it
            // was.
            if (!MenuManager.Instance.Push(m_pauseMenu.Menu))
                return;

            UIManager.Instance.TriggerEffect("pause_open");

            m_previousDisabledCursor = UIInputManager.DisableCursor;
            UIInputManager.DisableCursor = false;

            MusicManager.Instance.Push(null, false);

            // Only a running level is switched to its pause state; other game states are left
            // alone.
            if (Game.Instance.ActiveGameState is GameState_Level_Play)
                Game.Instance.SetActiveGameState<GameState_Level_Pause>();
        }

        m_state = a_state;
    }

    /// <summary>
    /// Only Pause and None map to a state; every other name is ignored.
    /// </summary>
    public void SetState(State.StateName a_stateName)
    {
        switch (a_stateName)
        {
            case State.StateName.Pause:
                this.SetState(StateType.Pause);
                break;
            case State.StateName.None:
                this.SetState(StateType.Closed);
                break;
        }
    }

    [Serializable]
    public class State
    {
        public enum StateName
        {
            Pause,
            Controls_Bindings,
            Audio,
            None,
            ResetProfile,
            Graphics,
            Init,
            Credits,
            Language,
            Controls_Controller,
            Constrained_Pause,
            General,
            Controls_Console,
        }

        public StateName Name;
        public PauseMenuController Controller;
        public Menu Menu;
        public Transform Position;

        public PauseMenuButtonSet ButtonSet
        {
            get
            {
                if (this.Controller != null)
                    return this.Controller.ButtonSet;

                return null;
            }
        }

        private GoTween m_buttonSetTween = null;

        public void ShowButtonSet(bool a_tf, float a_duration, float a_delay)
        {
            // Drop any running tween so two tweens never drive the panel alpha at once.
            if (m_buttonSetTween != null)
                m_buttonSetTween.destroy();

            float endAlpha = a_tf ? 1f : 0f;

            // A duration of zero or less sets the alpha at once, with no delay.
            if (a_duration > 0f)
            {
                m_buttonSetTween = Go.to(this.ButtonSet.Panel, a_duration, new GoTweenConfig()
                    .floatProp("alpha", endAlpha, false)
                    .setDelay(a_delay));
            }
            else
            {
                this.ButtonSet.Panel.alpha = endAlpha;
            }
        }
    }

    public enum StateType
    {
        Closed,
        Pause,
        Settings
    }
}
