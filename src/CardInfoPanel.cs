using UnityEngine;

/// <summary>
/// Shows the details of one card through its info components; set to null it hides.
/// </summary>
public class CardInfoPanel : MonoBehaviour
{
    [SerializeField] private Transition m_transition;
    [SerializeField] private CardInfoComponent[] m_components = new CardInfoComponent[0];

    /// <summary>
    /// Fills the components for the card and shows the panel after a_delay seconds.
    /// </summary>
    public void Set(Card a_card, float a_delay = 0f)
    {
        if (a_card == null)
        {
            m_transition.SetAutoHide(false);
            return;
        }

        for (int i = 0; i < m_components.Length; ++i)
            m_components[i].SetCard(a_card, this);

        m_transition.SetAutoShow(a_delay);
    }
}
