/*
 * A section that shows a single customisation tab instead of challenges. It always reports one
 * challenge so the menu builds its button, and it is visible only when customising on the map is
 * allowed. It has new content when the player owns more customisation cards than the stored count.
 * Displaying it runs a coroutine that waits for the tab's transition, adds the tab to the nav,
 * wires its callbacks and focus, then switches the challenge set and refreshes. Hiding it returns
 * the tab to its original parent and stops that coroutine.
 */
using System.Collections;
using System;
using UnityEngine;
using Fentera;
using Action = System.Action;
using Fentera.Data;

public class UIChallengeMapSection_Customisation : UIChallengeMapSection
{
    [SerializeField]
    private UICustomisationNavTab m_customisationNavTab;

    private UIChallengeNav m_challengeNav;

    private Transform m_customisationTabTransform;

    private Coroutine m_displayCoroutine;

    public override int NumChallenges
    {
        get { return 1; }
    }

    private void Awake()
    {
        // Keeps the tab's original parent so HideSection can put it back after the nav has taken
        // it.
        m_customisationTabTransform = m_customisationNavTab.transform.parent;
    }

    /// <summary>
    /// Without a profile, player or card set it reports nothing new. Otherwise, with a stored count
    /// of 3 and 5 cards owned, it returns true. MarkAsSeen is not called by this class, so the
    /// stored value comes from the customisation key.
    /// </summary>
    public override bool HasNewContent()
    {
        if (ProfileManager.Instance != null && ProfileManager.Instance.Profile != null && Player.Instance != null && Player.Instance.CustomisationCardSet != null)
        {
            KeyData keyData = ProfileManager.Instance.Profile.KeyData;

            int oldPieces = keyData.GetInt(UICustomisation.NUM_CUSTOMISATION_CARDS);
            int currentPieces = Player.Instance.CustomisationCardSet.Cards.Count;

            return currentPieces > oldPieces;
        }

        return false;
    }

    public override bool IsVisible()
    {
        return ChallengeManager.Instance.CanCustomiseOnMap();
    }

    public override void DisplaySection(UIChallengeNav a_challengeNav, Action a_refreshMapCallback)
    {
        m_displayCoroutine = StartCoroutine(OnDisplaySection(a_challengeNav, a_refreshMapCallback));
    }

    private IEnumerator OnDisplaySection(UIChallengeNav a_challengeNav, Action a_refreshMapCallback)
    {
        // Waits until the tab's current transition ends before reusing it.
        while (m_customisationNavTab.IsTransitioning())
        {
            yield return null;
        }

        m_customisationNavTab.gameObject.SetActive(true);

        a_challengeNav.AddCustomTab(m_customisationNavTab);

        m_customisationNavTab.Set();

        m_customisationNavTab.OnSelectEvent = OnSelectCustomisationTab;
        m_customisationNavTab.OnHoverEvent = OnHoverCustomisationTab;

        // Reset after adding to the nav so the tab sits at its new parent's origin.
        m_customisationNavTab.transform.localPosition = Vector3.zero;

        m_challengeNav = a_challengeNav;

        IMenuTween tween = m_customisationNavTab.GetComponent<IMenuTween>();

        tween.Show();

        bool controllerMode = InputManager.ActiveDeviceClass == InControl.InputDeviceClass.Controller;

        m_challengeNav.SelectableGroup.enabled = true;

        // In controller mode the tab is also hovered, so it has focus straight away.
        UISelection.TrySetGroup(a_challengeNav.SelectableGroup, controllerMode);

        if (controllerMode)
        {
            UISelection.TryHover(m_customisationNavTab.Selectable);
        }

        ChallengeManager.Instance.SetChallengeSet(SetName);

        if (a_refreshMapCallback != null)
        {
            a_refreshMapCallback();
        }

        // Cleared so a later HideSection does not stop a coroutine that has already finished.
        m_displayCoroutine = null;
    }

    public override void HideSection()
    {
        m_customisationNavTab.transform.SetParent(m_customisationTabTransform, false);

        // Stops a display still waiting on the transition, so it does not add the tab after the
        // section has been hidden.
        if (m_displayCoroutine != null)
        {
            StopCoroutine(m_displayCoroutine);
        }
    }

    /// <summary>
    /// While hovered, the nav's default display shows the tab's title and icon; leaving clears the
    /// display.
    /// </summary>
    private void OnHoverCustomisationTab(UINavTab a_tab, bool a_hover)
    {
        if (a_hover)
        {
            UIChallengeNavDisplay.Data data = new UIChallengeNavDisplay.Data()
            {
                TitleData = new UIChallengeNavDisplay.TextData()
                {
                    Reader = m_customisationNavTab.Title,
                    StringLib = UIManager.StringLibrary
                },
                SpriteName = m_customisationNavTab.Icon.spriteName
            };

            m_challengeNav.SetDisplay(m_challengeNav.DefaultDisplay, data);
        }
        else
        {
            m_challengeNav.SetDisplay(null, null);
        }
    }

    private void OnSelectCustomisationTab(UINavTab a_tab)
    {
        ChallengeMap.Instance.LoadCustomisation();
    }
}
