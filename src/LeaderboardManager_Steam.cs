/// <summary>
/// Reports a score to a Steam leaderboard in two asynchronous steps. ReportScore asks Steam to find
/// the leaderboard named after the type. The find callback uploads the stored score, and the upload
/// callback logs the new global rank. The call results are created in Start only when Steam is
/// initialised, so reports must come after Start. Only the latest score is held, so a second report
/// before the find completes changes the score that gets uploaded.
/// </summary>
public class LeaderboardManager_Steam : LeaderboardManager
{
  private Steamworks.SteamLeaderboard_t m_currentLeaderboard;

  private int m_currentScore = 0;
  private string m_currentLeaderboardId = null;

  public const string m_endlessLeaderboardURL = "http://steamcommunity.com/stats/456670/leaderboards/516029";

  // The API allows you to change which one you want to listen to
  protected Steamworks.CallResult<Steamworks.LeaderboardFindResult_t> m_leaderboardFindResult;
  protected Steamworks.CallResult<Steamworks.LeaderboardScoreUploaded_t> m_leaderboardScoresUploaded;

  public override void ReportScore(LeaderboardType a_leaderboardType, int a_score)
  {
    m_currentScore = a_score;
    // The enum member's name is used as the Steam leaderboard name, so the two must match.
    m_currentLeaderboardId = a_leaderboardType.ToString();

    if (SteamManager.Initialised && m_currentLeaderboardId != null)
    {
      Steamworks.SteamAPICall_t handle = Steamworks.SteamUserStats.FindLeaderboard(m_currentLeaderboardId);
      m_leaderboardFindResult.Set(handle);
    }
    else
    {
      UnityEngine.Debug.LogWarning("Couldn't report score to leaderboard. Please ensure Steam is initialised and that a leaderboard exists to report to.", this);
    }
  }

  private void OnLeaderboardFound(Steamworks.LeaderboardFindResult_t pCallback, bool bIOFailure)
  {
    if (!SteamManager.Initialised)
      return;

    // m_bLeaderboardFound is 0 when Steam has no leaderboard by that name.
    if (pCallback.m_bLeaderboardFound == 0 || bIOFailure)
    {
      UnityEngine.Debug.LogWarning("Requested steam leaderboard cannot be found.", this);
      return;
    }

    m_currentLeaderboard = pCallback.m_hSteamLeaderboard;
    // KeepBest makes Steam keep the better of the stored and new score. No extra detail values are
    // sent.
    Steamworks.SteamAPICall_t handle = Steamworks.SteamUserStats.UploadLeaderboardScore(m_currentLeaderboard, Steamworks.ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, m_currentScore, new int[0], 0);
    m_leaderboardScoresUploaded.Set(handle);
  }

  private void OnLeaderboardScoresUploaded(Steamworks.LeaderboardScoreUploaded_t pCallback, bool bIOFailure)
  {
    // Failed uploads return without logging.
    if (!SteamManager.Initialised || pCallback.m_bSuccess == 0 || bIOFailure)
      return;

    UnityEngine.Debug.Log("New leaderboard ranking is: " + pCallback.m_nGlobalRankNew, this);
  }

  protected override void Start()
  {
    base.Start();

    if (SteamManager.Initialised)
    {
      m_leaderboardFindResult = Steamworks.CallResult<Steamworks.LeaderboardFindResult_t>.Create(OnLeaderboardFound);
      m_leaderboardScoresUploaded = Steamworks.CallResult<Steamworks.LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoresUploaded);
    }
  }
}
