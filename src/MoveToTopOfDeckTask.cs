/*
 * Releases the card from its container and reacquires it at index Cards.Count, which after the
 * release is the last position, then repositions the cards with 0. The action ends even without a
 * card or container.
 */
using UnityEngine;

using NodeCanvas.Framework;
using ParadoxNotion.Design;

/// <summary>
/// Move the card to the top of its container.
/// </summary>
[Category("Card")]
[Name("Move to Top of Deck")]
public class MoveToTopOfDeckTask : ActionTaskCard
{
    protected override void OnExecute()
    {
        Card card = Card;
        if (card != null)
        {
            CardContainer container = card.Container;
            if (container != null)
            {
                container.ReleaseCard(card);
                container.AcquireCard(card, container.Cards.Count);
                container.RepositionCards(0.0f);
            }
        }

        EndAction();
    }
}
