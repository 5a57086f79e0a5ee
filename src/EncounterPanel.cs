using System.Collections;
using UnityEngine;

/// <summary>
/// The table's place for running encounters: an encounter is parented here while it runs, its
/// pages are shown here with their options, and the panel's effects play for them.
/// </summary>
public class EncounterPanel : MonoBehaviour
{
    [SerializeField] private AnimatedProp m_animatedProp;
    [SerializeField] private UILabel m_pageLabel;
    [SerializeField] private UISelectableGroup m_optionGroup;
    [SerializeField] private UISelectable[] m_options = new UISelectable[0];

    private Page m_page;

    private void Awake()
    {
        // Every encounter begun shows its pages here.
        Encounter.OnEncounterStart = a_encounter => a_encounter.OnCurrentPageSet = ShowPage;
        for (int i = 0; i < m_options.Length; i++)
        {
            int index = i;
            m_options[i].SelectAction = s => ChooseOption(index);
        }
    }

    public void AttachEncounter(Encounter a_encounter)
    {
        a_encounter.transform.SetParent(transform, false);
    }

    /// <summary>
    /// Lets go of the encounter; whoever ran it destroys it.
    /// </summary>
    public void DetachEncounter(Encounter a_encounter)
    {
        if (a_encounter.transform.parent == transform)
            a_encounter.transform.SetParent(null, false);
    }

    public void TriggerEffect(string a_effect)
    {
        if (m_animatedProp != null)
            m_animatedProp.TriggerEffect(a_effect);
    }

    /// <summary>
    /// Shows the announcements queued for the page. Once the tree's page delay has passed, the
    /// page's options are offered: one for each way on from its node, or one to go on from a page
    /// that leads nowhere or closes the encounter.
    /// </summary>
    private void ShowPage(EncounterTree a_tree, AnnouncementQueue a_announcements, Page a_page)
    {
        m_pageLabel.text = string.Empty;
        foreach (Announcement announcement in a_announcements.Announcements)
            UIUtils.AppendText(m_pageLabel, announcement.Reader, announcement.Library, announcement.ColourSchemeKey, announcement.Params);
        a_announcements.Clear();

        PageNode node = a_tree.CurrentNode as PageNode;
        int count = node != null && node.Page == a_page ? Mathf.Max(1, node.outConnections.Count) : 1;
        m_page = a_page;
        StartCoroutine(OfferOptions(count, a_tree.ConsumeNextPageDelay()));
    }

    private IEnumerator OfferOptions(int a_count, float a_delay)
    {
        yield return new WaitForSeconds(a_delay);

        for (int i = 0; i < m_options.Length; i++)
            m_options[i].gameObject.SetActive(i < a_count);

        UISelection.UnlockGroup(m_optionGroup);
        if (UISelection.TrySetGroup(m_optionGroup))
            UISelection.LockGroup(m_optionGroup);
    }

    private void ChooseOption(int a_index)
    {
        UISelection.UnlockGroup(m_optionGroup);
        UISelection.BlockSelection(m_optionGroup);
        m_page.ExecuteOption(a_index);
    }
}
