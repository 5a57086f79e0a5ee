/*
 * Base for the parts of a card info panel. Subclasses fill themselves in SetCard, and Refresh
 * forwards to an OnRefresh override, which does nothing by default.
 */
using UnityEngine;

public abstract class CardInfoComponent : MonoBehaviour
{
    [SerializeField]
    protected bool m_hideIfUnseen = false;

    public abstract void SetCard(Card a_card, CardInfoPanel a_cardInfoPanel);

    public virtual void OnRefresh(Card a_card, CardInfoPanel a_cardInfoPanel) { }

    public void Refresh(Card a_card, CardInfoPanel a_cardInfoPanel)
    {
        OnRefresh(a_card, a_cardInfoPanel);
    }
}
