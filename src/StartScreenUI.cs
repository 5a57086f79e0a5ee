/*
 * Drives the start screen's main menu. Once the addon and profile managers are ready, it binds
 * each menu button to a handler and lays out the button grid. Each handler that leaves the menu
 * first calls CloseMenu, which releases the selection group and pops the ready menu, then hands
 * off to StartScreenController. OnReady is the outside entry point: it may show pending addon
 * notices first, then pushes the ready menu. After the menu transition ends, it picks the visible
 * buttons by whether the profile collection counts as a new game, fills the featured-addon banner
 * and hovers the first button. m_isNewGame and m_contentFeed carry state from setup into these
 * later steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StartScreenUI : MonoBehaviour
{
    [Header("Menus")]
    [SerializeField] private Menu m_readyMenu;

    [Header("Selection")]
    [SerializeField] private UISelectableGroup m_selectableGroup;

    [Header("Prefabs")]
    [SerializeField] private ContentFeed m_contentFeedPrefab;

    [Header("Dialogues")]
    [SerializeField] private Dialogue m_newGameModPopup;

    [Header("Modding")]
    [SerializeField] private GameObject m_moddingContinueContainer;

    [Header("Buttons")]
    [SerializeField] private UISelectable m_continueButton;
    [SerializeField] private UISelectable m_newGameButton;
    [SerializeField] private UISelectable m_loadGameButton;
    [SerializeField] private UISelectable m_settingsButton;
    [SerializeField] private UISelectable m_endlessModeButton;

    [SerializeField] private UISelectable m_storeButton;
    [SerializeField] private UISelectable m_modsButton;

    [SerializeField] private NewsFeedWidget m_newsFeedWidget;
    [SerializeField] private Transition m_tempInfoLabel;

    [Header("Goblin")]
    [SerializeField] private Transition m_goblinNotificationTransition;
    [SerializeField] private Transform m_goblinNewBanner;
    [SerializeField] private Transform m_goblinFeatureBanner;
    [SerializeField] private UITexture m_featureBannerTexture;
    [SerializeField] private UILabel m_featureBannerLabel;
    [SerializeField] private GameObject m_newDLCContent;

    [Header("Positioning")]
    [SerializeField] private WorldToScreenAnchor m_worldAnchor;
    [SerializeField] private UIGrid m_buttonGrid;

    [SerializeField] private bool m_useGoblinUI;

    [Header("Grid Spacing")]
    [SerializeField] private int m_defaultGridSpacing = 55;
    [SerializeField] private int m_modGridSpacing = 45;

    private UISelectable m_firstButton;
    private ContentFeed m_contentFeed;

    private Dialogue m_newGameModDialogue;

    /// <summary>
    /// Starts true, so the first OnReady skips addon notices. InitSelection records the real state
    /// afterwards, and later OnReady calls use it.
    /// </summary>
    private bool m_isNewGame = true;

    public bool HideDLCMenu => false;

    /// <summary>
    /// Runs as a coroutine so buttons are wired only once AddonManager exists and the profile
    /// collection that they show by has been loaded, checking once per frame; OnReady relies on
    /// that instance too.
    /// </summary>
    private IEnumerator Start()
    {
        // Stays hidden until InitSelection knows whether the loaded save slot uses mods.
        m_moddingContinueContainer.SetActive(false);

        // Waits while AddonManager is missing, or while a ProfileManager exists but has not loaded
        // its profile. If there is no ProfileManager at all, it goes on as soon as AddonManager
        // exists.
        while (AddonManager.Instance == null || (ProfileManager.Instance != null && !ProfileManager.Instance.IsProfileLoaded))
            yield return null;

        InitButtons();
        InitAnchors();
    }

    public void InitAnchors()
    {
        if (StartScreenController.Instance != null)
            StartScreenController.Instance.SetLogoAnchors(ref m_worldAnchor);
    }

    private void InitButtons()
    {
        if(HideDLCMenu)
        {
            m_storeButton.gameObject.SetActive(false);
        }
        else if(!m_useGoblinUI)
        {
            // The feed is created under the button grid, so the grid's Reposition lays it out
            // along with the buttons.
            m_contentFeed = Instantiate(m_contentFeedPrefab, m_buttonGrid.transform);
            bool hasFeed = m_contentFeed.Init();

            // Only a feed whose Init returned true is linked into navigation. It joins the
            // selectable group and sits below Settings, so pressing down from Settings reaches it
            // and pressing up returns.
            if (hasFeed)
            {
                var feedSelectable = m_contentFeed.GetComponent<UISelectable>();
                var settingsSelectable = m_settingsButton.GetComponent<UISelectable>();

                m_selectableGroup.Add(feedSelectable);

                settingsSelectable.selectOnDown = feedSelectable;
                feedSelectable.selectOnUp = settingsSelectable;
                feedSelectable.SelectAction = m_contentFeed.OnSelected;
            }
        }

        // The Mods button is hidden for a new-game profile collection and shown when no
        // ProfileManager exists.
        if (ProfileManager.Instance != null)
            m_modsButton.gameObject.SetActive(!ProfileUtils.IsNewGame(ProfileManager.Instance.ProfileCollection));
        else
            m_modsButton.gameObject.SetActive(true);

        // Endless mode starts hidden; InitSelection shows it only for an existing game without the
        // goblin UI.
        m_endlessModeButton.gameObject.SetActive(false);

        m_continueButton.SelectAction = OnContinuePressed;
        m_newGameButton.SelectAction = OnNewGamePressed;
        m_loadGameButton.SelectAction = OnLoadGamePressed;
        m_storeButton.SelectAction = OnStorePressed;
        m_settingsButton.SelectAction = OnSettingsPressed;
        m_modsButton.SelectAction = OnModsPressed;

        // Setting repositionNow before Reposition makes the grid lay out right away with the
        // buttons just hidden or added.
        m_buttonGrid.repositionNow = true;
        m_buttonGrid.Reposition();
    }

    private void InitSelection()
    {
        // Continue is the default hover target; a new game switches this to New Game, because
        // Continue is hidden then.
        m_firstButton = m_continueButton;
        bool isNewGame = ProfileUtils.IsNewGame(ProfileManager.Instance.ProfileCollection);

        m_isNewGame = isNewGame;
        // For a new game, only New Game and Settings stay visible among the buttons this class
        // holds. The content feed, notification and new-DLC marker are hidden too.
        if (isNewGame)
        {
            m_continueButton.gameObject.SetActive(false);
            m_loadGameButton.gameObject.SetActive(false);
            m_endlessModeButton.gameObject.SetActive(false);
            m_modsButton.gameObject.SetActive(false);
            m_storeButton.gameObject.SetActive(false);

            if(m_contentFeed != null)
                m_contentFeed.gameObject.SetActive(false);

            m_firstButton = m_newGameButton;
            if (m_goblinNotificationTransition != null)
                m_goblinNotificationTransition.SetAutoHide(false);

            if (m_newDLCContent != null)
                m_newDLCContent.SetActive(false);
        }
        else
        {
            // The mod-continue container shows only when the current save slot's data uses mods.
            m_moddingContinueContainer.SetActive(ProfileManager.Instance.SaveSlotData.UsesMods);

            if (m_useGoblinUI)
            {
                m_endlessModeButton.gameObject.SetActive(false);

                if (!HideDLCMenu)
                {
                    if (m_goblinNotificationTransition != null)
                    {

                        // A featured addon replaces the generic new banner with its own banner;
                        // with none, the generic banner shows.
                        AddonSet featuredAddon = StartScreenHelper.Instance.AddonContent.GetFeaturedAddon();
                        m_goblinNewBanner.gameObject.SetActive(featuredAddon == null);
                        m_goblinFeatureBanner.gameObject.SetActive(featuredAddon != null);

                        if (featuredAddon != null)
                        {
                            // With a banner path, the texture is loaded from the asset bundle and
                            // tinted white so it shows unaltered. Without one, the tint falls back
                            // to the addon's background colour.
                            if (!string.IsNullOrEmpty(featuredAddon.TitleBanner))
                            {
                                Texture banner = AssetBundleManager.Instance.LoadAsset<Texture>((featuredAddon.TitleBanner));
                                m_featureBannerTexture.mainTexture = banner;
                                m_featureBannerTexture.color = Color.white;
                            }
                            else
                            {
                                m_featureBannerTexture.color = featuredAddon.BackgroundColour;
                            }
                            UIUtils.SetLabelText(m_featureBannerLabel, featuredAddon.Title, featuredAddon.StringLibrary);
                        }

                        m_goblinNotificationTransition.SetAutoShow();
                    }

                    RefreshAddonContentNewState();
                }
            }
            else
            {
                // Without the goblin UI, an existing game gets Endless mode instead of the store,
                // and the notification and new-DLC marker stay hidden.
                m_endlessModeButton.gameObject.SetActive(true);
                m_storeButton.gameObject.SetActive(false);
                if (m_goblinNotificationTransition != null)
                    m_goblinNotificationTransition.SetAutoHide(false);

                if (m_newDLCContent != null)
                    m_newDLCContent.SetActive(false);
            }
        }

        // Every path here uses the mod spacing as cell height, and the grid is re-laid out after
        // the visibility changes above.
        m_buttonGrid.cellHeight = m_modGridSpacing;
        m_buttonGrid.repositionNow = true;
        m_buttonGrid.Reposition();

        // The info label is kept hidden unless the saved-build check below passes.
        if (m_tempInfoLabel != null)
            m_tempInfoLabel.SetAutoHide(false);

        // Applies only to an existing game whose profile's last-save build is at or below this
        // fixed value. For such a profile the label is shown and the control upgrade patch runs,
        // which happens each time InitSelection runs.
        if (!isNewGame &&
            ProfileManager.Instance.Profile != null &&
            ProfileManager.Instance.Profile.LastSaveSVNBuild <= 42659)
        {
            if (m_tempInfoLabel != null)
                m_tempInfoLabel.SetAutoShow();

            PatchUtils.Standalone_42659_ControlUpgrade();
        }
    }

    private void SetSelection()
    {
        // The group is unlocked before trying to make it current and is locked again only if that
        // succeeds. The hover on the first button is tried either way.
        UISelection.UnlockGroup(m_selectableGroup);

        if (UISelection.TrySetGroup(m_selectableGroup))
            UISelection.LockGroup(m_selectableGroup);

        UISelection.TryHover(m_firstButton);
    }

    private void OnContinuePressed(UISelectable a_selectable)
    {
        CloseMenu();

        // A save slot that uses mods goes through the mods screen for that slot instead of
        // starting the game directly.
        if(ProfileManager.Instance.SaveSlotData.UsesMods)
            StartScreenController.Instance.OpenMods(ProfileManager.Instance.SaveSlot);
        else
            StartScreenController.Instance.StartGame();
    }
    
    private void OnNewGamePressed(UISelectable a_selectable)
    {
        // With no free slot, New Game acts like Load Game. Otherwise a new game starts without
        // mods.
        if (ProfileUtils.GetNumFreeSlots(ProfileManager.Instance.ProfileCollection) == 0)
        {
            OnLoadGamePressed(a_selectable);
        }
        else
        {
            OnNewGameWithMods(false);
        }
    }

    private void OnNewGameWithMods(bool a_usesMods)
    {
        // Closes and clears any open mod-choice dialogue before the profile changes.
        if (m_newGameModDialogue != null)
        {
            m_newGameModDialogue.Close();
            m_newGameModDialogue = null;
        }

        // Unloads the current profile, then makes the first empty slot the player profile. If
        // GetFirstEmptySlot returns -1, no slot is set, and UsesMods is written to whatever
        // SaveSlotData is current then.
        ProfileManager.Instance.UnloadProfile();

        if (ProfileManager.Instance.ProfileCollection != null)
        {
            int slot = ProfileUtils.GetFirstEmptySlot(ProfileManager.Instance.ProfileCollection);
            if (slot != -1)
                ProfileManager.Instance.SetPlayerProfile(slot);

            ProfileManager.Instance.SaveSlotData.UsesMods = a_usesMods;
        }

        CloseMenu();
        StartScreenController.Instance.NewGame();
    }
    
    private void OnLoadGamePressed(UISelectable a_selectable)
    {
        ProfileManager.Instance.UnloadProfile();
        CloseMenu();
        StartScreenController.Instance.LoadGame();
    }

    private void OnModsPressed(UISelectable a_selectable)
    {
        CloseMenu();
        StartScreenController.Instance.OpenMods(ProfileManager.Instance.SaveSlot);
    }

    private void OnStorePressed(UISelectable a_selectable)
    {
        CloseMenu();
        // RefreshAddonContentNewState is passed as a callback, so the controller can have the
        // new-DLC marker recomputed after the store.
        StartScreenController.Instance.OpenStore(RefreshAddonContentNewState);
    }

    private void RefreshAddonContentNewState()
    {
        if (m_newDLCContent != null)
            m_newDLCContent.SetActive(StartScreenHelper.Instance.AddonContent.HasUnseenAddons());
    }

    private void OnSettingsPressed(UISelectable a_selectable)
    {
        MenuManager.Instance.PauseMenuManager.SetState(PauseMenuManager.StateType.Settings);
    }

    /// <summary>
    /// For an existing game, AddonManager gets OnReady2 as its callback. If DisplayPendingNewAddons
    /// returns false, nothing is pending to wait on, so OnReady2 runs at once. New games skip the
    /// notices.
    /// </summary>
    public void OnReady()
    {
        if (!m_isNewGame)
        {
            bool addonsDisplayed = AddonManager.Instance.DisplayPendingNewAddons(OnReady2);
            if (!addonsDisplayed)
                OnReady2();
        }
        else
        {
            OnReady2();
        }
    }

    private void OnReady2()
    {
        // Selection is blocked while the ready menu is pushed; WaitForSelection later sets the
        // group again through SetSelection.
        UISelection.BlockSelection(m_selectableGroup);
        MenuManager.Instance.Push(m_readyMenu);
        StartCoroutine(WaitForSelection());
    }

    private IEnumerator WaitForSelection()
    {
        // Polls once per frame until MenuManager finishes transitioning. Button visibility and
        // selection are therefore rebuilt on every OnReady, after the menu is fully shown.
        while (MenuManager.Instance.IsTransitioning)
            yield return null;

        InitSelection();
        SetSelection();
    }

    private void CloseMenu()
    {
        // Releases the hover lock and group lock, blocks selection, then pops menus at the ready
        // menu's priority.
        UISelection.UnlockHoveredObject(m_selectableGroup);
        UISelection.UnlockGroup(m_selectableGroup);
        UISelection.BlockSelection(m_selectableGroup);
        MenuManager.Instance.Pop(m_readyMenu.Priority);
    }
}
