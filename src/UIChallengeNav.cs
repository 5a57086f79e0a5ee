using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The challenge map's navigation: a row of tabs, one per challenge of the current set, plus the
/// tabs a map section adds, and the panel that describes the hovered tab.
/// </summary>
public class UIChallengeNav : MonoBehaviour
{
    [SerializeField] private UISelectableGroup m_selectableGroup;
    [SerializeField] private UIGrid m_grid;
    [SerializeField] private UIChallengeNavTab m_tabPrefab;
    [SerializeField] private UIChallengeNavDisplay m_defaultDisplay;

    private readonly List<UIChallengeNavTab> m_challengeTabs = new List<UIChallengeNavTab>();
    private readonly List<UINavTab> m_customTabs = new List<UINavTab>();

    public UISelectableGroup SelectableGroup
    {
        get { return m_selectableGroup; }
    }

    public UIChallengeNavDisplay DefaultDisplay
    {
        get { return m_defaultDisplay; }
    }

    /// <summary>
    /// Puts a section's own tab into the row.
    /// </summary>
    public void AddCustomTab(UINavTab a_tab)
    {
        a_tab.transform.SetParent(m_grid.transform, false);
        m_selectableGroup.Add(a_tab.Selectable);
        m_customTabs.Add(a_tab);
        m_grid.Reposition();
    }

    /// <summary>
    /// Empties the row: challenge tabs are destroyed, added tabs only leave it.
    /// </summary>
    public void ClearTabs()
    {
        foreach (UIChallengeNavTab tab in m_challengeTabs)
            Destroy(tab.gameObject);
        m_challengeTabs.Clear();

        foreach (UINavTab tab in m_customTabs)
            m_selectableGroup.Remove(tab.Selectable);
        m_customTabs.Clear();

        SetDisplay(null, null);
    }

    /// <summary>
    /// Makes the challenge tabs again from the current set and lays the row out.
    /// </summary>
    public void RefreshGrid()
    {
        foreach (UIChallengeNavTab tab in m_challengeTabs)
        {
            m_selectableGroup.Remove(tab.Selectable);
            Destroy(tab.gameObject);
        }
        m_challengeTabs.Clear();

        foreach (ChallengeCard challengeCard in ChallengeManager.Instance.ChallengeCardPrefabs)
        {
            UIChallengeNavTab tab = Instantiate(m_tabPrefab, m_grid.transform);
            tab.Set(challengeCard);
            tab.OnSelectEvent = OnSelectChallengeTab;
            m_selectableGroup.Add(tab.Selectable);
            m_challengeTabs.Add(tab);
        }

        m_grid.Reposition();
    }

    private void OnSelectChallengeTab(UINavTab a_tab)
    {
        ChallengeMap.Instance.LoadChallenge(((UIChallengeNavTab)a_tab).ChallengeCardPrefab);
    }

    /// <summary>
    /// Shows the data on the display; a null display hides the default one.
    /// </summary>
    public void SetDisplay(UIChallengeNavDisplay a_display, UIChallengeNavDisplay.Data a_data)
    {
        if (a_display == null || a_data == null)
        {
            m_defaultDisplay.Hide();
            return;
        }

        a_display.Show(a_data);
    }
}
