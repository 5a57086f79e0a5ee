/*
 * Shows a top or a bottom highlight object while a card is hovered inside a container that hides
 * selection. The bottom one is used for the container's first card and the top one for any other
 * card. Leaving the card, or any other container, hides both.
 */
using UnityEngine;

public class HalfHighlightCardTemplateComponent : CardTemplateComponent
{
    [SerializeField]
    private GameObject m_topHighlight;

    [SerializeField]
    private GameObject m_bottomHighlight;

    private bool m_top;

    private void Awake()
    {
        // Both highlights start hidden.
        this.m_topHighlight.SetActive(false);
        this.m_bottomHighlight.SetActive(false);
    }

    public override void SetCard(Card a_card)
    {
        a_card.OnHovered += this.HandleOnCardHovered;
    }

    private void HandleOnCardHovered(Card a_card, bool a_isOver)
    {
        if (a_card.Container != null && a_card.Container.HideSelection)
        {
            if (a_isOver)
            {
                if (a_card.Container.Cards.Count > 0 && a_card.Container.Cards[0] == a_card)
                {
                    this.m_bottomHighlight.SetActive(true);
                }
                else
                {
                    this.m_topHighlight.SetActive(true);
                }
                // Returning keeps the highlight just shown. Every other case falls through and
                // hides both.
                return;
            }
        }
        this.m_topHighlight.SetActive(false);
        this.m_bottomHighlight.SetActive(false);
    }
}
