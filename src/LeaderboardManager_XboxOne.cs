/// <summary>
/// Adds nothing to LeaderboardManager, so its ReportScore does nothing.
/// </summary>
public class LeaderboardManager_XboxOne : LeaderboardManager
{
}
