/// <summary>
/// How the player controls the game.
/// </summary>
public static class UserInputControl
{
    public enum ControlMethod
    {
        KeyboardMouse,
        Controller
    }
}
