/*
 * Scene singleton exposing the start screen UI and the add-on content UI set in the inspector.
 * Instance is set in Awake and cleared on destroy, so it is null outside that span.
 */
using UnityEngine;

public class StartScreenHelper : MonoBehaviour
{
    static StartScreenHelper m_instance;

    [SerializeField]
    private StartScreenUI m_startScreenUI;

    [SerializeField]
    private AddonContentUI m_addonContentUI;

    #region Getters
    public static StartScreenHelper Instance { get { return m_instance; } }
    
    public StartScreenUI StartScreen { get { return m_startScreenUI; } }
    public AddonContentUI AddonContent { get { return m_addonContentUI; } }
    #endregion

    // Use this for initialization
    void Awake()
    {
        m_instance = this;
    }

    void OnDestroy()
    {
        m_instance = null;
    }
}
