/// <summary>
/// The kinds of leaderboard a challenge can post to; each is named on the platform by this name.
/// </summary>
public enum LeaderboardType
{
}
