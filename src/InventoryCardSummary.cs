using UnityEngine;

/// <summary>
/// A line naming a card of an expanded inventory slot, kept under the card.
/// </summary>
public class InventoryCardSummary : MonoBehaviour
{
    [SerializeField] private UILabel m_titleLabel;
    [SerializeField] private Vector3 m_offset = new Vector3(0f, -0.1f, 0f);

    private Card m_card;

    public void Set(Card a_card)
    {
        m_card = a_card;
        UpdateSummary();
    }

    public void UpdateSummary()
    {
        UIUtils.SetLabelText(m_titleLabel, m_card.Title, m_card.StringLibrary);
        transform.position = m_card.transform.position + m_offset;
    }
}
