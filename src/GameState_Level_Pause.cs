/*
 * Pushes the pause menu when the pause state is entered and pops it when the state is left; dev
 * runs skip the menu in both directions.
 */
using UnityEngine;
using Fentera;

public class GameState_Level_Pause : GameState
{
    [SerializeField]
    private Menu m_pauseMenu;

    protected override void OnEnter()
    {
        if (!Game.IsDevRun) {
            MenuManager.Instance.Push(m_pauseMenu);
        }
    }

    protected override void OnExit()
    {
        if (!Game.IsDevRun) {
            MenuManager.Instance.Pop();
        }
    }
}
