/*
 * Shows at most one of three tooltips, depending on which deck builder card is hovered. Hovering a
 * card in the choice browser shows the choice tooltip. Hovering a card in the deck shows the
 * chosen tooltip, or the locked one when the current mode forbids removal. Ending any hover hides
 * all three. When a tooltip is shown for a card, this object slides horizontally so it lines up
 * with that card on screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAdventureDeckBuilderTooltipSet : MonoBehaviour
{
    [SerializeField]
    private AdventureDeckBuilder m_deckBuilder = null;

    [SerializeField]
    private DeckBuilderTooltip m_choiceTooltip = null;

    [SerializeField]
    private DeckBuilderTooltip m_chosenTooltip = null;

    [SerializeField]
    private DeckBuilderTooltip m_chosenLockedToolip = null;

    private IEnumerable<DeckBuilderTooltip> Tooltips
    {
        get
        {
            yield return m_choiceTooltip;
            yield return m_chosenTooltip;
            yield return m_chosenLockedToolip;
        }
    }

    private void Start()
    {
        m_deckBuilder.ChoiceBrowser.OnPageCardHovered += OnChoiceCardHovered;
        m_deckBuilder.DeckBrowser.OnPageCardHovered += OnDeckCardHovered;
        ClearTooltip();
    }

    private void SetTooltip(DeckBuilderTooltip a_tooltip,
        Card a_card, CardContainer a_container,
        IStringLibraryReader a_reader, params object[] a_params)
    {
        // Every tooltip that is not the requested one is hidden, so passing null hides all three.
        // ClearTooltip relies on this.
        foreach (DeckBuilderTooltip tooltip in Tooltips)
        {
            if (tooltip == a_tooltip)
            {
                tooltip.Show(a_reader, a_params);
            }
            else
            {
                tooltip.Hide();
            }
        }

        // A clear passes no card, so the tooltip set stays where it last was.
        if (a_card != null && a_container != null)
        {
            MoveTo(a_card, a_container);
        }
    }

    private void ClearTooltip()
    {
        SetTooltip(null, null, null, null);
    }

    private void OnChoiceCardHovered(CardContainer a_container, Card a_card, bool a_hover)
    {
        if (a_hover)
        {
            // No reader or parameters are given, so each tooltip is shown with what it holds
            // itself.
            SetTooltip(m_choiceTooltip, a_card, a_container, null);
        }
        else
        {
            ClearTooltip();
        }
    }

    private void OnDeckCardHovered(CardContainer a_container, Card a_card, bool a_hover)
    {
        if (a_hover)
        {
            DeckBuilderTooltip tooltip = m_chosenTooltip;
            // The locked variant is shown when the current mode does not allow cards to be
            // removed.
            if (!m_deckBuilder.CurrentMode.CanRemove)
            {
                tooltip = m_chosenLockedToolip;
            }
            SetTooltip(tooltip, a_card, a_container, null);
        }
        else
        {
            ClearTooltip();
        }
    }

    private void MoveTo(Card a_card, CardContainer a_container)
    {
        // The card's layout position goes to world space through the layout transform, then to
        // screen space through the 3D UI camera, then back to world space through the 2D UI
        // camera. Only x is copied, so the tooltip keeps its own height and depth.
        Vector3 source = a_container.GetCardPosition(a_card, a_container.Cards, a_container.Cards.IndexOfRef(a_card));
        Vector3 worldPoint = UI3D.Instance.UICamera.cachedCamera.WorldToScreenPoint(
            a_container.Layout.transform.TransformPoint(source));
        Vector3 target = this.transform.position;
        target.x = UI2D.Instance.UICamera.cachedCamera.ScreenToWorldPoint(worldPoint).x;
        this.transform.position = target;
    }
}
