/*
 * Trait table for the deck builder. The first icon goes into the resource container and every
 * other icon gets a null parent passed to CreateIcon. The trials extra UI shows only when more
 * than one icon exists. While enabled with build data, the table rebuilds from the highlighted
 * traits whenever a card is chosen or dismissed, and highlights the icons matching a hovered
 * browser card.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAdventureDeckBuilderTraitTable : UIAdventureTraitTable
{
    [SerializeField]
    private AdventureDeckBuilder m_deckBuilder = null;

    [SerializeField]
    private Transform m_resourceTraitContainer = null;

    [SerializeField]
    private Transition m_trialsAdditionalUI = null;

    protected override void CreateTraitIcons(IEnumerable<IconData> a_iconData)
    {
        // For example, with three traits the first lands in the resource container and the other
        // two are created with a null parent. The count then exceeds 1, so the trials UI is shown.
        bool isFirst = true;
        foreach (IconData data in a_iconData)
        {
            TraitIcon icon = null;
            if (isFirst)
            {
                icon = CreateIcon(data, m_resourceTraitContainer);
                isFirst = false;
            }
            else
            {
                icon = CreateIcon(data, null);
            }
            m_icons.Add(icon);
        }

        if (m_icons.Count > 1)
        {
            m_trialsAdditionalUI.SetAutoShow();
        }
        else
        {
            m_trialsAdditionalUI.SetAutoHide(false);
        }
    }

    private void OnEnable()
    {
        AdventureDeckBuilder.Data buildData = m_deckBuilder.BuildData;
        // Without build data there are no subscriptions and the table is emptied. OnDisable still
        // unsubscribes, and removing a handler that was never added has no effect.
        if (buildData != null)
        {
            m_deckBuilder.OnBrowserCardHoveredEvent += OnCardHovered;
            m_deckBuilder.OnCardChosen += OnBuildChanged;
            m_deckBuilder.OnCardDismissed += OnBuildChanged;
            // The card argument is ignored by OnBuildChanged, so null is passed for the initial
            // build.
            OnBuildChanged(null);
        }
        else
        {
            Set(null);
        }
    }

    private void OnDisable()
    {
        if (m_deckBuilder != null)
        {
            m_deckBuilder.OnBrowserCardHoveredEvent -= OnCardHovered;
            m_deckBuilder.OnCardChosen -= OnBuildChanged;
            m_deckBuilder.OnCardDismissed -= OnBuildChanged;
        }
    }

    private void OnBuildChanged(Card a_card)
    {
        Set(m_deckBuilder.HighlightTraits);
    }

    private void OnCardHovered(CardContainer a_container, Card a_card, bool a_hovered)
    {
        // All highlights are cleared first, so leaving a card or moving to another one leaves no
        // stale highlight.
        for (int i = 0; i < Icons.Count; ++i)
        {
            Icons[i].Highlight(false);
        }

        if (a_hovered)
        {
            foreach (TraitIcon icon in GetMatchingIcons(a_card))
            {
                icon.Highlight(true);
            }
        }
    }
}
