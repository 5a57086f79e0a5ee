using System.Collections;
using UnityEngine;

/// <summary>
/// The pause menu: the pause screen, or its settings page when opened straight to the settings.
/// Leaving the settings goes back to the pause screen, or closes the menu when it was opened on
/// them. Its pages' groups are of the pause menu's selection (SelectionCategory.Pause), which takes
/// the input over the game's selection while it has a group. The pause screen is a page with a Menu
/// of its own, which opens and closes with this one when it is the page shown, so that its
/// controller (PauseScreen) follows only its own showing.
/// </summary>
[RequireComponent(typeof(Menu))]
public class PauseMenu : MonoBehaviour
{
    [SerializeField] private GameObject m_pauseScreen;
    [SerializeField] private PauseSubMenu m_settingsMenu;

    public Menu Menu
    {
        get { return GetComponent<Menu>(); }
    }

    private Menu PauseScreenMenu
    {
        get { return m_pauseScreen.GetComponent<Menu>(); }
    }

    /// <summary>
    /// Opens the menu on the settings page instead of the pause screen.
    /// </summary>
    public bool SkipToSettings { get; set; }

    private void Awake()
    {
        Menu.OnTransitionStart += OnTransitionStart;
        m_settingsMenu.OnBack += OnSettingsBack;
    }

    private void OnDestroy()
    {
        Menu.OnTransitionStart -= OnTransitionStart;
        m_settingsMenu.OnBack -= OnSettingsBack;
    }

    private void OnTransitionStart(Menu a_menu, bool a_showing)
    {
        if (!a_showing)
        {
            if (PauseScreenMenu.Open)
                PauseScreenMenu.OnClose(0f, null);
            return;
        }

        m_pauseScreen.SetActive(!SkipToSettings);
        if (SkipToSettings)
            m_settingsMenu.Show(true);
        else
            PauseScreenMenu.OnOpen(0f, null);
    }

    private void OnSettingsBack(PauseSubMenu a_subMenu)
    {
        m_settingsMenu.Show(false);
        if (SkipToSettings)
        {
            // Closed here, not through DoCloseMenu: the next opening shows the pause screen.
            SkipToSettings = false;
            MenuManager.Instance.PauseMenuManager.SetState(PauseMenuManager.State.StateName.None);
        }
        else
            m_pauseScreen.SetActive(true);
    }

    /// <summary>
    /// Lets an open settings page finish (it may ask to keep changes), then puts the menu back to
    /// its pause screen for the next opening.
    /// </summary>
    public IEnumerator DoCloseMenu()
    {
        if (m_settingsMenu.gameObject.activeSelf)
        {
            yield return StartCoroutine(m_settingsMenu.OnMenuClose());
            m_settingsMenu.Show(false);
        }

        SkipToSettings = false;
    }
}
