/*
 * Panel showing a trait's title, description and icon for a card. Awake creates the icon from the
 * prefab under the pivot, so Set needs Awake to have run.
 */
using UnityEngine;

public class TraitOverview : MonoBehaviour
{
    [SerializeField] private UILabel m_title = null;
    [SerializeField] private UILabel m_description = null;
    [SerializeField] private TraitIcon m_traitIconPrefab = null;
    [SerializeField] private Transform m_traitIconPivot = null;

    private TraitIcon m_traitIcon;

    private void Awake()
    {
        m_traitIcon = ObjectUtils.Instantiate(m_traitIconPrefab, m_traitIconPivot, true);
    }

    public void Set(Card a_card, Trait a_trait)
    {
        // Updates the card's trait fields before the labels are filled.
        a_card.UpdateTraitBBFields();
        UIUtils.SetLabelText(m_title, a_trait.Title, a_trait.StringLibrary);
        UIUtils.SetLabelText(m_description, a_trait.Description, a_trait.StringLibrary);
        // No resource is passed, so the overlay comes from the trait's type alone.
        m_traitIcon.Set(a_trait, a_traitResource: null);
    }
}
