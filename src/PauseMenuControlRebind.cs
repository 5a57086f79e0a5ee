/// <summary>
/// The rules of rebinding controls from the pause menu: which actions a control method may show
/// and rebind, and whether a rebind is waiting to be saved with the profile.
/// </summary>
public static class PauseMenuControlRebind
{
    /// <summary>
    /// Actions that exist only for keyboard and mouse.
    /// </summary>
    private static readonly string[] k_keyboardMouseOnlyActions = { InputButton.KBMRun.ToString() };

    /// <summary>
    /// Set once a binding has been changed; the pause menu saves the profile when it closes.
    /// </summary>
    public static bool REQUIRES_SAVE;

    public static bool IsAllowedAction(string a_actionName, UserInputControl.ControlMethod a_controlMethod)
    {
        if (a_controlMethod != UserInputControl.ControlMethod.Controller)
            return true;

        return System.Array.IndexOf(k_keyboardMouseOnlyActions, a_actionName) < 0;
    }
}
