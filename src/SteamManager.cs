using Steamworks;
using UnityEngine;

/// <summary>
/// Starts the Steam service for the game and delivers its call results: SteamAPI.Init when it
/// wakes, SteamAPI.RunCallbacks every frame after. One instance lives for the whole run.
/// </summary>
public class SteamManager : MonoBehaviour
{
    public static SteamManager m_instance;

    private bool m_initialised;

    /// <summary>
    /// True while a SteamManager is running with Steam started.
    /// </summary>
    public static bool Initialised
    {
        get { return m_instance != null && m_instance.m_initialised; }
    }

    private void Awake()
    {
        m_instance = this;
        DontDestroyOnLoad(gameObject);

        m_initialised = SteamAPI.Init();
        if (!m_initialised)
        {
            Debug.LogError("Steam could not be started", this);
        }
    }

    private void OnDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    private void Update()
    {
        if (m_initialised)
        {
            SteamAPI.RunCallbacks();
        }
    }

    /// <summary>
    /// Opens a_url in the Steam overlay's web browser.
    /// </summary>
    public void ShowURLInOverlay(string a_url)
    {
        SteamFriends.ActivateGameOverlayToWebPage(a_url);
    }
}
