using UnityEngine;

/// <summary>
/// A card info part that shows one number of the card, coloured by how it compares with the
/// card's default value (raised, lowered or as made).
/// </summary>
public abstract class CardInfoStat : CardInfoComponent
{
    [SerializeField] private UILabel m_value;
    [SerializeField] private Color m_normalColour = Color.white;
    [SerializeField] private Color m_raisedColour = Color.green;
    [SerializeField] private Color m_loweredColour = Color.red;

    public abstract int GetStat(Card a_card);

    /// <summary>
    /// The value the card was made with, or null when it has none to compare with.
    /// </summary>
    public abstract int? GetDefaultStat(Card a_card);

    public override void SetCard(Card a_card, CardInfoPanel a_cardInfoPanel)
    {
        int stat = GetStat(a_card);
        int? defaultStat = GetDefaultStat(a_card);

        m_value.text = stat.ToString();
        if (defaultStat == null || stat == defaultStat.Value)
            m_value.color = m_normalColour;
        else
            m_value.color = stat > defaultStat.Value ? m_raisedColour : m_loweredColour;
    }
}
