/*
 * Shows one add-on set in a purchase splash menu, sends the player to the store to buy it, and
 * then waits for the purchase to appear. Open resets the view, fills labels and feature art from
 * the add-on, and picks the Pre or Post state from whether the add-on is unlocked. It then pushes
 * the menu and, once menu transitions end, wires input and selects the claim button. Claiming in
 * Pre moves to Processing, subscribes to add-on updates and opens the store; an update starts a
 * timed poll that ends in Post or falls back to Pre. DisplayQueue chains several add-ons by
 * passing NextQueueDisplay as each close callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AddonContentPrePurchaseUI : MonoBehaviour
{
    /// <summary>
    /// Init exists only between Setup and PopulateContent; SetState ignores a repeat of the current
    /// state, and ToggleState has no case for Init, so the first real state is always applied.
    /// </summary>
    private enum State
    {
        Init,
        Pre,
        Processing,
        Post,
    }

    [Header("Menu and Selection")]
    [SerializeField] private Menu m_menu;
    [SerializeField] private UISelectableGroup m_selectableGroup;

    [Header("Variables")]
    [SerializeField] private float m_spinTime;
    /// <summary>
    /// Seconds waited between polls, also added to the elapsed counter each loop.
    /// </summary>
    [SerializeField] private float m_pollIncrements;

    [Header("Containers")]
    [SerializeField] private Transform m_featureArtContainer;

    [Header("Content")]
    [SerializeField] private IMenuTween m_prePurchaseTween;
    [SerializeField] private IMenuTween m_processingTween;
    [SerializeField] private IMenuTween m_postPurchaseTween;
    [SerializeField] private UILabel m_contentHeader;
    [SerializeField] private UILabel m_contentDescription;
    [SerializeField] private UILabel m_contentContentsDescription;
    [SerializeField] private UILabel m_postPurchaseFlavourText;
    [SerializeField] private UILabel m_postPurchaseContents;
    [SerializeField] private UILabel m_claimButtonLabel;
    [SerializeField] private UISelectable m_claimButtonSelectable;
    [SerializeField] private UISelectable m_backButtonSelectable;
    [SerializeField] private Transition m_contentsSection;
    [SerializeField] private UISprite m_panelBG;
    [SerializeField] private StringLink m_buyText;
    [SerializeField] private StringLink m_claimedText;

    private AddonSet            m_displayedAddon;
    /// <summary>
    /// Lets InitSelection attach handlers only once across repeated Opens; otherwise each Open
    /// would add another subscription and one press would call the handler several times.
    /// </summary>
    private bool                m_initalised;
    private State               m_state;
    private List<AddonSet>      m_queuedAddonSets;
    private int                 m_currentQueueIndex;
    /// <summary>
    /// When true, Close hands the close callback to the add-on manager's pending display instead of
    /// invoking it.
    /// </summary>
    private bool                m_checkForMoreOnClose;

    /// <summary>
    /// Open assigns this directly, so each Open replaces any earlier subscriber.
    /// </summary>
    public event Action         m_onCloseCallback;
    private event Action        m_onQueueCompleteCallback;

    private AddonFeatureArt     m_featureArt;
    /// <summary>
    /// Keeps StartAddonListener and StopAddonListener paired, so register and deregister calls and
    /// the event subscription happen once each.
    /// </summary>
    private bool                m_listening;

    /// <summary>
    /// Clears the previous add-on's art, snaps all three panels hidden without animating, and
    /// resets the state so the next SetState is applied.
    /// </summary>
    private void Setup()
    {
        if (m_featureArt != null)
        {
            ObjectUtils.Destroy(m_featureArt.gameObject);
        }

        m_prePurchaseTween.SnapHide();
        m_processingTween.SnapHide();
        m_postPurchaseTween.SnapHide();

        m_state = State.Init;
    }

    public void Open(Action a_callback, AddonSet a_item, bool a_checkForMoreOnClose = false)
    {
        // Setup must come before PopulateContent, which creates new art and sets the state
        // starting from Init.
        Setup();

        m_checkForMoreOnClose = a_checkForMoreOnClose;

        // Input stays blocked while the menu pushes in; OpenContentUI unlocks the group once
        // transitions finish.
        UISelection.BlockSelection(m_selectableGroup);
        m_onCloseCallback = a_callback;
        m_displayedAddon = a_item;
        PopulateContent();
        MenuManager.Instance.Push(m_menu);

        StartCoroutine(OpenContentUI());
    }

    private IEnumerator OpenContentUI()
    {
        // PopulateContent has already set the state to Pre or Post by the time this runs.
        if (m_state == State.Pre)
        {
            UIManager.Instance.TriggerEffect("AddonPurchaseSplash_PrePurchaseOpen", null);
        }
        else if (m_state == State.Post)
        {
            UIManager.Instance.TriggerEffect("AddonPurchaseSplash_PostPurchaseOpen", null);
        }

        UIManager.Instance.TriggerEffect("AddonPurchaseSplash_Loop_Start", null);

        // Selection is wired only after the menu manager stops transitioning.
        while (MenuManager.Instance.IsTransitioning)
        {
            yield return null;
        }

        InitSelection();
        UISelection.UnlockGroup(m_selectableGroup);
        // The group is locked only if the claim button actually became the selection.
        if (UISelection.TrySetGroup(m_selectableGroup, m_claimButtonSelectable, true))
        {
            UISelection.LockGroup(m_selectableGroup);
        }
    }

    private void PopulateContent()
    {
        m_panelBG.color = m_displayedAddon.BackgroundColour;

        UIUtils.SetLabelText(m_contentHeader, (IStringLibraryReader)m_displayedAddon.Title, m_displayedAddon.StringLibrary);
        UIUtils.SetLabelText(m_contentDescription, (IStringLibraryReader)m_displayedAddon.Description, m_displayedAddon.StringLibrary);
        UIUtils.SetLabelText(m_contentContentsDescription, (IStringLibraryReader)m_displayedAddon.ContentsDescription, m_displayedAddon.StringLibrary);
        UIUtils.SetLabelText(m_postPurchaseFlavourText, (IStringLibraryReader)m_displayedAddon.PostPurchaseFlavourText, m_displayedAddon.StringLibrary);
        UIUtils.SetLabelText(m_postPurchaseContents, (IStringLibraryReader)m_displayedAddon.PostPurchaseDescriptionText, m_displayedAddon.StringLibrary);

        // Feature art is optional; with no asset name, m_featureArt stays empty after Setup.
        if (!string.IsNullOrEmpty(m_displayedAddon.AddonFeatureArt))
        {
            AddonFeatureArt featureArt = AssetBundleManager.Instance.LoadAsset<AddonFeatureArt>(m_displayedAddon.AddonFeatureArt);
            m_featureArt = ObjectUtils.Instantiate(featureArt, m_featureArtContainer, true);
            m_featureArt.transform.localPosition = Vector3.zero;
        }

        // Hides the contents section when the add-on has no contents text key.
        if (m_displayedAddon.ContentsDescription == null || !m_displayedAddon.ContentsDescription.HasKey)
        {
            m_contentsSection.SetAutoHide(false);
        }
        else
        {
            m_contentsSection.SetAutoShow();
        }

        // An add-on that is already unlocked opens straight into the claimed view.
        if (m_displayedAddon.IsUnlocked)
        {
            SetState(State.Post);
        }
        else
        {
            SetState(State.Pre);
        }
    }

    private void InitSelection()
    {
        if (m_initalised == false)
        {
            m_initalised = true;

            m_claimButtonSelectable.OnSelectEvent                           += OnClaimSelected;
            // CancelAction is assigned, replacing any earlier action, while the other handlers are
            // added to events.
            m_selectableGroup.CancelAction                                  = OnBackSelected;
            m_claimButtonSelectable.OnCancelEvent                           += OnBackSelected;
            m_backButtonSelectable.OnSelectEvent                            += OnBackSelected;
            m_backButtonSelectable.OnCancelEvent                            += OnBackSelected;
            GetComponent<UISelectable>().OnCancelEvent                      += OnBackSelected;

            m_selectableGroup.DefaultSelectable = m_claimButtonSelectable;
        }
    }

    /// <summary>
    /// Claiming in Pre starts a purchase; in any other state the claim button just closes the menu.
    /// </summary>
    private void OnClaimSelected(UISelectable a_selectable)
    {
        if (m_state == State.Pre)
        {
            // The state changes first, then the listener subscribes, so an update arriving after
            // the store opens finds Processing.
            SetState(State.Processing);
            StartAddonListener();
            AddonManager.OpenStoreForAddon(m_displayedAddon);
        }
        else
        {
            Close();
        }
    }

    private void AddonManager_OnAddonsUpdated()
    {
        // The handler unsubscribes before polling, so one update event starts only one poll
        // coroutine.
        StopAddonListener();
        StartCoroutine(WaitForAddonUpdate());
    }

    private void StartAddonListener()
    {
        if (!m_listening)
        {
            UISelection.TryHover(this.GetComponent<UISelectable>());
            AddonManager.Instance.RegisterAddonEvents();
            AddonManager.Instance.OnAddonsUpdated += AddonManager_OnAddonsUpdated;
            m_listening = true;
        }
    }

    private void StopAddonListener()
    {
        if (m_listening)
        {
            AddonManager.Instance.DeregisterAddonEvents();
            AddonManager.Instance.OnAddonsUpdated -= AddonManager_OnAddonsUpdated;
            m_listening = false;
        }
    }

    private IEnumerator WaitForAddonUpdate()
    {
        float polled = 0;

        Debug.Log("[ADDON] Polling for new addons...");
        while (polled < m_spinTime)
        {
            var newAddons = AddonManager.GetNewUnseenPaidAddons(ProfileManager.Instance.ProfileCollection);

            // Only the displayed add-on appearing among the new unseen paid add-ons counts as
            // success; other new add-ons alone keep the poll going.
            if (newAddons.Count > 0 && newAddons.Contains(m_displayedAddon))
            {
                Debug.Log("[ADDON] " + newAddons.Count + " new addons found, exiting");
                DisplayNewAddons(newAddons);
                yield break;
            }

            yield return new WaitForSeconds(m_pollIncrements);

            polled += m_pollIncrements;

            Debug.Log("[ADDON] Polling for new addons...");
        }

        Debug.Log("[ADDON] No new addons found, exiting");

        // On timeout the view returns to Pre with the claim button hovered, so the player can try
        // again.
        UISelection.TryHover(m_claimButtonSelectable);
        SetState(State.Pre);
    }

    /// <summary>
    /// Changes the caller's list in place.
    /// </summary>
    private void DisplayNewAddons(List<AddonSet> a_addonList)
    {
        // Remove it just in case it doesn't update to IsUnlocked in time
        a_addonList.Remove(m_displayedAddon);

        UIManager.Instance.TriggerEffect("AddonPurchaseSplash_Purchased", null);
        SetState(State.Post);

        // Any other new add-ons left in the list make Close ask the add-on manager to show pending
        // ones.
        if (a_addonList.Count > 0)
        {
            m_checkForMoreOnClose = true;
        }
    }

    private void OnBackSelected(UISelectable a_selectable)
    {
        Close();
    }

    private void Close()
    {
        // Close does anything only while this menu is the current one at its priority.
        if (MenuManager.Instance.CurrentMenu(m_menu.Priority) == m_menu)
        {
            StopAddonListener();

            // Stops a running poll or OpenContentUI coroutine so neither changes the state after
            // the menu is popped.
            StopAllCoroutines();

            UIManager.Instance.TriggerEffect("AddonPurchaseSplash_Loop_Stop", null);

            UISelection.BlockSelection(m_selectableGroup);
            MenuManager.Instance.Pop(m_menu.Priority);

            // In this branch the callback is not called here; it goes to the add-on manager
            // instead.
            if (m_checkForMoreOnClose)
            {
                AddonManager.Instance.DisplayPendingNewAddons(m_onCloseCallback);
            }
            else if (m_onCloseCallback != null)
            {
                m_onCloseCallback();
            }
        }
    }

    /// <summary>
    /// Hides the old state's panel, then shows the new one. For example, Pre to Processing disables
    /// the claim button twice: once as Pre hides and once as Processing shows.
    /// </summary>
    private void SetState(State a_newState)
    {
        if (m_state == a_newState)
            return;

        ToggleState(m_state, false);

        m_state = a_newState;

        ToggleState(m_state, true);
    }

    /// <summary>
    /// Each state sets up its own label, contents section and claim-button enabling before its
    /// tween shows or hides.
    /// </summary>
    private void ToggleState(State a_state, bool a_show)
    {
        IMenuTween tween = null;

        switch (a_state)
        {
            case State.Pre:
                tween = m_prePurchaseTween;
                if (a_show)
                {
                    UIUtils.SetLabelText(m_claimButtonLabel, m_buyText);
                    m_contentsSection.SetAutoShow();
                }
                else
                {
                    m_contentsSection.SetAutoHide(false);
                }
                // The claim button is enabled only while Pre is shown.
                m_claimButtonSelectable.enabled = a_show;
                break;
            case State.Processing:
                tween = m_processingTween;
                // Inverted: the button is off while Processing shows and turns back on when it
                // hides.
                m_claimButtonSelectable.enabled = !a_show;
                break;
            case State.Post:
                tween = m_postPurchaseTween;
                if (a_show)
                {
                    UIUtils.SetLabelText(m_claimButtonLabel, m_claimedText);
                }
                // The contents section is hidden whether Post is shown or hidden, and the splash
                // is marked seen in both cases.
                m_contentsSection.SetAutoHide(false);
                MarkSplashAsSeen();
                break;
        }

        if (tween != null)
        {
            if (a_show)
            {
                tween.Show();
            }
            else
            {
                tween.Hide();
            }
        }
    }

    private void MarkSplashAsSeen()
    {
        // Only paid add-ons are recorded as seen.
        if (m_displayedAddon.AddonSetType == AddonSet.AddonType.Paid)
        {
            AddonManager.MarkPaidAssetAsSeen(m_displayedAddon, ProfileManager.Instance.ProfileCollection);
        }
    }

    /// <summary>
    /// a_addonSets must hold at least one entry, because index 0 is read without a check; the list
    /// is kept by reference.
    /// </summary>
    public void DisplayQueue(List<AddonSet> a_addonSets, Action a_onCompleteCallback)
    {
        m_onQueueCompleteCallback = a_onCompleteCallback;

        m_queuedAddonSets = a_addonSets;
        m_currentQueueIndex = 0;
        MenuManager.Instance.AddonPrePurchase.Open(NextQueueDisplay, m_queuedAddonSets[m_currentQueueIndex]);
    }

    /// <summary>
    /// With three add-ons, index 0 opens first, and each close opens 1 and then 2; the third close
    /// raises the index to 3, which equals the count, so the completion callback runs.
    /// </summary>
    private void NextQueueDisplay()
    {
        ++m_currentQueueIndex;
        if (m_currentQueueIndex < m_queuedAddonSets.Count)
        {
            MenuManager.Instance.AddonPrePurchase.Open(NextQueueDisplay, m_queuedAddonSets[m_currentQueueIndex]);
        }
        else if (m_onQueueCompleteCallback != null)
        {
            m_onQueueCompleteCallback();
        }
    }
}
