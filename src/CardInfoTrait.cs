using UnityEngine;

/// <summary>
/// One trait of a card in its info panel: the trait's icon, title and description, with an
/// optional heading above.
/// </summary>
public class CardInfoTrait : MonoBehaviour
{
    [SerializeField] private TraitIcon m_traitIcon;
    [SerializeField] private UILabel m_titleLabel;
    [SerializeField] private UILabel m_nameLabel;
    [SerializeField] private UILabel m_descriptionLabel;

    public TraitIcon TraitIcon
    {
        get { return m_traitIcon; }
    }

    public void SetTitle(IStringLibraryReader a_title)
    {
        UIUtils.SetLabelText(m_titleLabel, a_title);
    }

    public void SetTrait(Card a_card, Card.CardTrait a_trait)
    {
        Trait trait = a_trait.Trait;
        m_traitIcon.Set(trait, a_trait.Resource);
        UIUtils.SetLabelText(m_nameLabel, trait.Title, trait.StringLibrary);
        UIUtils.SetLabelText(m_descriptionLabel, trait.Description, trait.StringLibrary);
    }
}
