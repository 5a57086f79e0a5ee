/*
 * Pauses play and shows a dialogue when the device count drops to zero. OnActiveDeviceChanged only
 * raises a static flag. Update acts on the flag once the menu manager, the game and an active game
 * state exist and this component has no dialogue open. When the dialogue finishes hiding,
 * OnDialogClosed unsubscribes and resumes play if the game is still paused.
 */
using InControl;
using UnityEngine;

public class ControllerPresenceDetect : MonoBehaviour
{
    /// <summary>
    /// Static, so a request raised through any instance is seen by every instance's Update.
    /// </summary>
    private static bool s_doPauseAction;

    [SerializeField]
    private Dialogue m_dialoguePrefab;

    private Dialogue m_currentDialogue;

    private void Awake()
    {
    }

    private void OnDestroy()
    {
    }

    private void OnActiveDeviceChanged(InputDevice a_inputDevice)
    {
        Debug.LogWarning("Active Device Changed. Count: " + InputManager.Devices.Count);
        if (InputManager.Devices.Count <= 0)
        {
            s_doPauseAction = true;
        }
    }

    private void Update()
    {
        // Waiting for these objects lets a request raised too early be handled once the game is
        // ready, and the dialogue check stops a second dialogue from stacking.
        if (s_doPauseAction && MenuManager.Instance != null && Game.Instance != null && Game.Instance.ActiveGameState != null && m_currentDialogue == null)
        {
            DoPauseAction();
        }
    }

    [ContextMenu("Test Pause Action")]
    private void DoPauseAction()
    {
        // Only a playing level is paused; in any other state the dialogue is still shown.
        if (Game.Instance.ActiveGameState is GameState_Level_Play)
        {
            Game.Instance.SetActiveGameState<GameState_Level_Pause>();
        }
        m_currentDialogue = Dialogue.Show(m_dialoguePrefab);
        m_currentDialogue.OnTransitionsComplete = (Menu.OnMenuTransitionHandler)System.Delegate.Combine(m_currentDialogue.OnTransitionsComplete, new Menu.OnMenuTransitionHandler(OnDialogClosed));
        s_doPauseAction = false;
    }

    private void OnDialogClosed(Menu a_menu, bool a_showing)
    {
        if (!a_showing)
        {
            // After removal, later transitions of that menu no longer reach this component.
            a_menu.OnTransitionsComplete = (Menu.OnMenuTransitionHandler)System.Delegate.Remove(a_menu.OnTransitionsComplete, new Menu.OnMenuTransitionHandler(OnDialogClosed));
            // Play resumes only if the game is still paused, so a state change made while the
            // dialogue was open is kept.
            if (Game.Instance.ActiveGameState is GameState_Level_Pause)
            {
                Game.Instance.SetActiveGameState<GameState_Level_Play>();
            }
            m_currentDialogue = null;
        }
    }
}
