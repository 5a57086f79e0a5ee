[System.Serializable]
public class LeaderboardMapping
{
  // data type, eg "Objective"
  public LeaderboardType type;

  // Platform backend specific ID.
  // On Steam this is uint, on MS is String.
  public string platformId;
}

/// <summary>
/// Base reporter; ReportScore does nothing here and platform subclasses override it.
/// </summary>
public class LeaderboardManager : UnityEngine.MonoBehaviour, IGlobalSingleton
{

  [UnityEngine.SerializeField]
  protected System.Collections.Generic.List<LeaderboardMapping> m_mappings = null;

  private static LeaderboardManager m_instance;

  public virtual void ReportScore(LeaderboardType a_leaderboardType, int a_score)
  {
  }

  /// <summary>
  /// The last instance to wake becomes Instance, and destroying any instance clears it.
  /// </summary>
  private void Awake()
  {
    m_instance = this;
  }

  private void OnDestroy()
  {
    m_instance = null;
  }

  protected virtual void Start()
  {
  }

  public static LeaderboardManager Instance
  {
    get
    {
      return m_instance;
    }
  }

  public bool HasInstance
  {
    get
    {
      // Uses Unity's Object bool conversion, so a destroyed instance reads as false.
      return m_instance;
    }
  }
}
