using UnityEngine;

/// <summary>
/// The start screen's entry for the featured add-on: its title, and selecting it opens the add-on's
/// purchase page. With no featured add-on there is nothing to show.
/// </summary>
[RequireComponent(typeof(UISelectable))]
public class ContentFeed : MonoBehaviour
{
    [SerializeField] private UILabel m_titleLabel;

    private AddonSet m_addon;

    /// <summary>
    /// Takes the featured add-on; false (and hidden) when there is none.
    /// </summary>
    public bool Init()
    {
        m_addon = StartScreenHelper.Instance.AddonContent.GetFeaturedAddon();
        gameObject.SetActive(m_addon != null);
        if (m_addon == null)
            return false;

        UIUtils.SetLabelText(m_titleLabel, m_addon.Title, m_addon.StringLibrary);
        return true;
    }

    public void OnSelected(UISelectable a_selectable)
    {
        MenuManager.Instance.AddonPrePurchase.Open(null, m_addon);
    }
}
