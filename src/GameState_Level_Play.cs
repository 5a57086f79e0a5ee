/*
 * Play state of a level: on entry it disables the cursor, pushes the play menu outside dev runs,
 * restores the game's time scale and turns on apprentice combat when the general setting asks for
 * it. On exit it re-enables the cursor and pops the menu.
 */
using UnityEngine;
using Fentera;
using Fentera.UI;

public class GameState_Level_Play : GameState
{
    [SerializeField]
    private Menu m_playMenu;

    public Menu PlayMenu
    {
        get
        {
            return m_playMenu;
        }
    }

    void Start()
    {
    }

    void OnDestroy()
    {
    }

    protected override void OnEnter()
    {
        UIInputManager.DisableCursor = true;

        if (!Game.IsDevRun) {
            MenuManager.Instance.Push(m_playMenu);
        }

        // A missing MenuManager counts as not paused; while paused, the time scale is left as it
        // is.
        if (MenuManager.Instance == null || !MenuManager.Instance.Paused) {
            Time.timeScale = Game.Instance.TimeScale;
        }

        CheckIfApprenticeMode();
    }

    private void CheckIfApprenticeMode()
    {
        if (Fentera.Settings.SettingsManager.Instance != null && Player.Instance != null && Fentera.Settings.SettingsManager.Instance.GeneralSettings.ApprenticeMode) {
            // Only ever set to true here; nothing in this state sets it back.
            Player.Instance.ApprenticeCombat = true;
        }
    }

    protected override void OnExit()
    {
        UIInputManager.DisableCursor = false;

        if (!Game.IsDevRun) {
            MenuManager.Instance.Pop();
        }
    }
}
