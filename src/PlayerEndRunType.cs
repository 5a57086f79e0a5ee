/// <summary>
/// How the player's run ended, which picks the end-of-run menu and its text.
/// </summary>
public enum PlayerEndRunType
{
    Death,
    Forfeit,
    Challenge,
    Statistics,
}
