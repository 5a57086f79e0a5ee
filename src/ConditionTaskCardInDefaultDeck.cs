/*
 * Tests whether each linked card's id appears among the cards of the default container for its
 * card type. The results are combined as all (the default) or any. The info property turns the
 * same list into an editor sentence. It asks for cards when the list is empty or any link fails to
 * resolve.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Linq;
using UnityEngine;

[Name("Card in Default Deck")]
public class ConditionTaskCardInDefaultDeck : ConditionTask
{
    ///----------------------------------------------------------------------------------------------

    #region Parameters

    [SerializeField, HideInInspector]
    public CardLink[] m_cards;
    [SerializeField, HideInInspector]
    public bool m_any = false;

    #endregion

    #region NodeCanvas.COnditionTask Implementation

    /// <summary>
    /// Check whether all (or any) of the cards are in their default containers
    /// </summary>
    protected override bool OnCheck()
    {
        // In all mode the first missing card returns false; in any mode the first present card
        // returns true. If the loop finishes, the result is !m_any: an empty list gives true in
        // all mode and false in any mode.
        for (int i = 0; i < m_cards.Length; ++i)
        {
            Card card = m_cards[i].Resolve();
            CardContainer defaultContainer = DeckManager.Instance.GetDefaultContainer(card.CardType);
            // Matching is by CardData.Id, so any instance with the same id counts as present.
            if (!defaultContainer.Cards.Any(c => c.CardData.Id == card.CardData.Id))
            {
                if(!m_any)
                {
                    return false;
                }
            }
            else
            {
                if(m_any)
                {
                    return true;
                }
            }
        }

        return !m_any;
    }
    #endregion

    #region NodeCanvas Framework Implementation

    /// <summary>
    /// Display information in nodecanvas
    /// </summary>
    protected override string info
    {
        get
        {
            if (m_cards == null || m_cards.Length == 0 || m_cards.Resolve<CardLink, Card>().Any(c => c == null))
            {
                return "<b>*SPECIFY CARD/S*</b>";
            }

            if (m_cards.Length == 1)
            {
                return m_cards[0].Resolve().gameObject.name + " is in the default container";
            }

            string output = string.Empty;
            for (int i = 0; i < m_cards.Length; ++i)
            {
                Card card = m_cards[i].Resolve();

                output += card.gameObject.name + " ";

                if (i < m_cards.Length - 1)
                {
                    if (m_any)
                    {
                        output += "or ";
                    }
                    else
                    {
                        output += "and ";
                    }
                }
            }


            return output + " are in their default containers";
        }
    }

    #endregion
}
