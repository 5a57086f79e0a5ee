/*
 * Marks a menu as a splash, keeping the platforms it should appear on and a close callback next to
 * the Menu it requires.
 */
using UnityEngine;

[RequireComponent(typeof(Menu))]
public class SplashMenu : MonoBehaviour
{
    #region delegates
    public delegate void OnCloseSplashHandler();
    #endregion

    #region fields
    [SerializeField]
    private UISelectableGroup m_selectableGroup;

    [SerializeField]
    public SplashPlatform m_displayOnPlatforms;
    #endregion

    #region properties
    public Menu Menu
    {
        get
        {
            // Looked up on every access rather than cached.
            return GetComponent<Menu>();
        }
    }

    public OnCloseSplashHandler OnCloseSplash
    {
        get; set;
    }

    public SplashPlatform DisplayPlatforms
    {
        get
        {
            return m_displayOnPlatforms;
        }
    }
    #endregion
}
