/*
 * Builds one button per challenge map section found under the section root, links the buttons into
 * a wrap-around up/down navigation loop, and switches sections when a button is selected. A
 * selected section shows its tabs in the challenge nav and calls back into RefreshChallengeMap.
 * That starts a coroutine which recomputes map tiers, may play an unlock sequence, and finishes in
 * OnUnlockSequenceComplete, which restores selection and the map target. Init builds on its first
 * call, only refreshes visibility after that, and always clears the previous-run data.
 */
using System;
using UnityEngine;
using Fentera;
using Fentera.Data;
using System.Collections;
using System.Collections.Generic;

public class UIChallengeMapMenu : MonoBehaviour
{
    [SerializeField]
    private Menu m_challengeMapMenu;

    [SerializeField]
    private Menu m_unlockMenu;

    [SerializeField]
    private Transform m_sectionLocation;

    [SerializeField]
    private UIChallengeMapMenuButton m_sectionButtonPrefab;

    [SerializeField]
    private UISelectableGroup m_selectableGroup;

    [SerializeField]
    private UISelectableGroup m_gridSelectableGroup;

    [SerializeField]
    private UIGrid m_buttonGrid;

    [SerializeField]
    private UIChallengeNav m_challengeNav;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null once this object is destroyed.
    /// </summary>
    private static UIChallengeMapMenu s_instance;

    private UIChallengeMapSection[] m_sectionDisplayData;

    private List<UIChallengeMapMenuButton> m_sectionButtons;

    private UIChallengeMapMenuButton m_currentSelection;

    private bool m_initialised;

    private ChallengeResultData m_prevChallengeData;

    public static UIChallengeMapMenu Instance
    {
        get { return s_instance; }
    }

    public UISelectableGroup SelectableGroup
    {
        get { return m_selectableGroup; }
    }

    public UISelectableGroup GridSelectableGroup
    {
        get { return m_gridSelectableGroup; }
    }

    private void Awake()
    {
        s_instance = this;
    }

    private void OnDestroy()
    {
        s_instance = null;
    }

    public void SetPrevRun(ChallengeResultData a_data)
    {
        m_prevChallengeData = a_data;
    }

    /// <summary>
    /// Clears the previous-run data last, so only data passed to SetPrevRun after Init can reach
    /// the unlock check.
    /// </summary>
    public void Init()
    {
        if (!m_initialised)
        {
            InitSections();
            m_initialised = true;
        }
        else
        {
            RefreshButtonVisibility();
        }

        SetPrevRun(null);
    }

    private void OnEnable()
    {
        // Before the first Init the grid has no buttons to lay out.
        m_buttonGrid.Reposition();
    }

    /// <summary>
    /// Hidden buttons stay in the list and in the navigation loop; only their GameObject is
    /// deactivated.
    /// </summary>
    private void RefreshButtonVisibility()
    {
        foreach (UIChallengeMapMenuButton button in m_sectionButtons)
        {
            button.HasNewContent(button.Section.HasNewContent());
            button.gameObject.SetActive(button.Section.IsVisible());
        }
    }

    private void InitSections()
    {
        m_sectionDisplayData = m_sectionLocation.GetComponentsInChildren<UIChallengeMapSection>();

        m_sectionButtons = new List<UIChallengeMapMenuButton>();

        for (int i = 0; i < m_sectionDisplayData.Length; ++i)
        {
            UIChallengeMapSection section = m_sectionDisplayData[i];

            // Sections reporting zero challenges get no button at all.
            if (section.NumChallenges > 0)
            {
                // SetParent with false keeps the prefab's local layout inside the grid.
                UIChallengeMapMenuButton button = UnityEngine.Object.Instantiate(m_sectionButtonPrefab);
                button.transform.SetParent(m_buttonGrid.transform, false);
                m_gridSelectableGroup.Add(button.Selectable);

                button.Set(section);
                m_sectionButtons.Add(button);
            }
        }

        RefreshButtonVisibility();

        m_buttonGrid.Reposition();

        SetupSelection();
    }

    private void SetupSelection()
    {
        // Needs at least one button, since index 0 is read directly.
        UIChallengeMapMenuButton firstButton = m_sectionButtons[0];
        firstButton.OnSelected += HandleOnButtonSelect;

        m_gridSelectableGroup.DefaultSelectable = firstButton.Selectable;


        // With buttons A, B, C: A.down = B, B.up = A, then B.down = C, C.up = B; after the loop
        // the last button is C, so C.down = A and A.up = C. With a single button, A points up and
        // down to itself.
        for (int i = 1; i < m_sectionButtons.Count; ++i)
        {
            UIChallengeMapMenuButton button = m_sectionButtons[i];

            // Set the button above/below nav.
            firstButton.Selectable.selectOnDown = button.Selectable;
            button.Selectable.selectOnUp = firstButton.Selectable;

            button.OnSelected += HandleOnButtonSelect;

            firstButton = button;
        }

        // Loop button graph.
        firstButton.Selectable.selectOnDown = m_sectionButtons[0].Selectable;
        m_sectionButtons[0].Selectable.selectOnUp = firstButton.Selectable;

        // Reached only from the first Init, so the handler is subscribed once.
        m_challengeNav.SelectableGroup.OnNavigateEvent += OnGlobalNavigation;
    }

    private void OnGlobalNavigation(InputButton a_inputButton)
    {
        // Try to allow moving onto this grid from sub-navigation with UP & DOWN.
        if (a_inputButton == InputButton.Up || a_inputButton == InputButton.Down)
        {
            // Focus moves to the grid and the same press is replayed on the last hovered button,
            // so one press both leaves the nav and moves.
            UISelection.TrySetGroup(m_gridSelectableGroup, false);
            m_gridSelectableGroup.LastHovered.Navigate(a_inputButton);
        }
    }

    private void HandleOnButtonSelect(UIChallengeMapMenuButton a_button)
    {
        // An already selected button is ignored, so repeated controller hovers do not rebuild the
        // tabs or refresh the map.
        if (a_button.IsSelected)
        {
            return;
        }

        if (m_currentSelection != null)
        {
            m_currentSelection.Deselect();
            m_currentSelection.Section.HideSection();
        }

        m_currentSelection = a_button;

        m_currentSelection.Select();

        SetSection(m_currentSelection.Section);
    }

    private void SetSection(UIChallengeMapSection a_section)
    {
        m_challengeNav.ClearTabs();
        a_section.DisplaySection(m_challengeNav, RefreshChallengeMap);
    }

    private void RefreshChallengeMap()
    {
        StartCoroutine(DoRefreshChallengeMap());
    }

    private IEnumerator DoRefreshChallengeMap()
    {
        // The map's selection is blocked while its state is recalculated.
        ChallengeMap map = ChallengeMap.Instance;

        UISelection.BlockSelection(map.SelectableGroup);

        ProfileData profile = ProfileManager.Instance.Profile;

        ChallengeSet challengeSet = ChallengeManager.Instance.ChallengeSet;

        List<ChallengeData> challengeData = new List<ChallengeData>();

        // After a run, entries are rebuilt as new ChallengeData objects, and the last challenge's
        // count is set back from 1 to 0 so tiers are computed as before its first completion. For
        // example, last challenge X completed once counts as 0; if it had been completed twice it
        // stays 2. With no last result the profile list is used directly.
        if (profile.LastChallengeResult != null)
        {
            for (int i = 0; i < profile.ChallengeData.Count; ++i)
            {
                ChallengeData data = new ChallengeData(profile.ChallengeData[i]);

                if (data.TimesCompleted == 1 && data.Id == profile.LastChallengeResult.ChallengeId)
                {
                    data.TimesCompleted = 0;
                }

                challengeData.Add(data);
            }
        }
        else
        {
            challengeData = profile.ChallengeData;
        }

        ChallengeTier availableTier = challengeSet.GetHighestAvailableTier(challengeData);
        ChallengeTier lockedTier = challengeSet.GetNextLockedTier(challengeData);

        ChallengeMap.StateData map_state = map.UpdateState(challengeData, null, availableTier, lockedTier);

        // Check for unlocks.
        if (m_currentSelection.Section.HasNewContent() && m_prevChallengeData != null)
        {
            map.UnlockSequence.Prepare(m_prevChallengeData, map_state);

            // Waits one frame after Prepare before starting; a null map state skips the sequence
            // and finishes at once.
            yield return null;

            if (map_state != null)
            {
                map.UnlockSequence.StartSequence(false, OnUnlockSequenceComplete);
            }
            else
            {
                OnUnlockSequenceComplete();
            }
        }
        else
        {
            yield return null;

            OnUnlockSequenceComplete();
        }
    }

    private void OnUnlockSequenceComplete()
    {
        m_challengeNav.RefreshGrid();

        // Cleared so the next refresh uses the profile counts unchanged.
        ProfileManager.Instance.Profile.LastChallengeResult = null;

        m_challengeMapMenu.GetLocalTransitions();

        m_challengeNav.SelectableGroup.enabled = true;

        UpdateValidSelection();

        ResumeSelection();

        UISelectable selectable = m_challengeNav.SelectableGroup.LastHovered;

        // With a controller, the target becomes the hovered tab's card; a hovered object without a
        // nav tab leaves the target unchanged, and with no hover or a non-controller device the
        // target is cleared.
        if (selectable != null && InputManager.ActiveDeviceClass == InControl.InputDeviceClass.Controller)
        {
            UIChallengeNavTab challengeNavTab = selectable.GetComponent<UIChallengeNavTab>();

            if (challengeNavTab != null)
            {
                ChallengeMap.Instance.Target = challengeNavTab.ChallengeCardPrefab;
            }
        }
        else
        {
            ChallengeMap.Instance.Target = null;
        }
    }

    /// <summary>
    /// The section group is unlocked so it can be cleared, and locked again after focus moves to
    /// the nav group.
    /// </summary>
    public void ResumeSelection()
    {
        UISelection.UnlockGroup(SelectableGroup);
        UISelection.TryClearGroup(SelectableGroup);

        UISelection.TrySetGroup(m_challengeNav.SelectableGroup);
        UISelection.LockGroup(SelectableGroup, SelectableGroup);
    }

    public void DisplayCurrentSection()
    {
        // Falls back to the first button when nothing is selected yet. Passing a null callback
        // skips the map refresh, while the base section still marks itself seen.
        UIChallengeMapMenuButton section = m_currentSelection != null ? m_currentSelection : m_sectionButtons[0];

        if (!section.IsSelected)
        {
            if (m_currentSelection != null)
            {
                m_currentSelection.Deselect();
                m_currentSelection.Section.HideSection();
            }

            m_currentSelection = section;

            m_currentSelection.Select();
            m_challengeNav.ClearTabs();
            section.Section.DisplaySection(m_challengeNav, null);
        }

    }

    public void HighlightCurrentSection()
    {
        if (m_currentSelection != null)
        {
            m_currentSelection.Hover(true);
        }
    }

    public void UpdateValidSelection()
    {
        // Map selection is enabled only when the active set's name equals the Game or DLC enum
        // name.
        ChallengeMap.Instance.SelectableGroup.enabled = (ChallengeManager.Instance.ChallengeSet.name == ChallengeManager.ChallengeSetNames.ChallengeSet_Game.ToString()) || (ChallengeManager.Instance.ChallengeSet.name == ChallengeManager.ChallengeSetNames.ChallengeSet_DLC.ToString());
    }
}
