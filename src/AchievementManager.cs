using Steamworks;
using UnityEngine;

/// <summary>
/// Adds the achievement counts that encounters report (AddAchievementCountTask) to the player's
/// Steam stats, which unlock the achievements. A slot played with mods earns none.
/// </summary>
public class AchievementManager : MonoBehaviour, IGlobalSingleton
{
    private static AchievementManager m_instance;

    private bool m_disabled;

    public static AchievementManager Instance
    {
        get { return m_instance; }
    }

    public bool HasInstance
    {
        get { return m_instance != null; }
    }

    private void Awake()
    {
        m_instance = this;
        AddAchievementCountTask.OnAchievementCount += OnAchievementCount;
    }

    private void OnDestroy()
    {
        AddAchievementCountTask.OnAchievementCount -= OnAchievementCount;
        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    /// <summary>
    /// No achievement counts from now on, for the rest of the session.
    /// </summary>
    public void DisableAchievements()
    {
        m_disabled = true;
    }

    private void OnAchievementCount(string a_id, int a_value)
    {
        if (m_disabled || !SteamManager.Initialised)
        {
            return;
        }

        int count;
        SteamUserStats.GetStat(a_id, out count);
        SteamUserStats.SetStat(a_id, count + a_value);
        SteamUserStats.StoreStats();
    }
}
