using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A table of trait icons, made afresh from icon data each time it is set and laid out by its
/// grid.
/// </summary>
public abstract class UITraitTable : MonoBehaviour
{
    [SerializeField] private TraitIcon m_iconPrefab;
    [SerializeField] private UIGrid m_grid;

    protected List<TraitIcon> m_icons = new List<TraitIcon>();

    public List<TraitIcon> Icons
    {
        get { return m_icons; }
    }

    /// <summary>
    /// Replaces the icons with one per entry of the data.
    /// </summary>
    protected void CreateIcons(IEnumerable<IconData> a_iconData)
    {
        foreach (TraitIcon icon in m_icons)
        {
            if (icon != null)
                Destroy(icon.gameObject);
        }
        m_icons.Clear();

        CreateTraitIcons(a_iconData);
        m_grid.Reposition();
    }

    protected virtual void CreateTraitIcons(IEnumerable<IconData> a_iconData)
    {
        foreach (IconData data in a_iconData)
            m_icons.Add(CreateIcon(data, null));
    }

    /// <summary>
    /// An icon for the data's trait, under a_parent or else in the grid.
    /// </summary>
    protected TraitIcon CreateIcon(IconData a_data, Transform a_parent)
    {
        TraitIcon icon = Instantiate(m_iconPrefab, a_parent != null ? a_parent : m_grid.transform);
        icon.Set(a_data.m_tokenData.CardTrait.Trait, a_data.m_tokenData.CardTrait.Resource);
        icon.transform.localScale = Vector3.one * a_data.Scale;
        return icon;
    }

    /// <summary>
    /// The icons whose trait the card carries.
    /// </summary>
    public IEnumerable<TraitIcon> GetMatchingIcons(Card a_card)
    {
        foreach (TraitIcon icon in m_icons)
        {
            if (Card.CardHasTraitCategory(a_card, icon.Trait))
                yield return icon;
        }
    }
}
