/*
 * Collects customisation cards of the configured category when the task runs. It takes them from a
 * linked card set and, if enabled, from the player's own customisation deck. Each card is
 * instantiated against the deck manager's starting deck, and a link to each instance is appended
 * to a blackboard list. Style cards are also filtered by the player's gender. The task reports the
 * linked set as its card source and exposes the distinct keywords found on that set's cards.
 * Execution completes synchronously with success.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Text;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

#endregion

[Name("Get Customisation Card(s)")]
[Category("Card")]
public class DrawCardCustomisationTask : ActionTask, ICardSetHolder, IKeywordOwner
{
    /// <summary>
    /// Optional source set. When its blackboard parameter is null, this set is skipped rather than
    /// resolved.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public BBParameter<CardSetLink> m_customisationCardSet = new BBParameter<CardSetLink>();

    /// <summary>
    /// The customisation type to collect. It defaults to Style, the only category that is also
    /// filtered by the player's gender.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public BBParameter<CustomisationCard.CustomisationType> m_cardCategory =
        new BBParameter<CustomisationCard.CustomisationType>(CustomisationCard.CustomisationType.Style);

    [SerializeField]
    [HideInInspector]
    public BBParameter<bool> m_drawFromPlayerDeck = new BBParameter<bool>();

    /// <summary>
    /// Output list. New links are appended and never cleared, so repeated executions accumulate
    /// entries. When the parameter or its value is null, cards are still instantiated but not
    /// recorded.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public BBParameter<List<CardLink>> m_bbCards = new BBParameter<List<CardLink>>();

    protected override string info
    {
        get
        {
            var sb = new StringBuilder();
            sb.Append("Get ").Append(m_cardCategory.ToString()).Append(" Customisation Cards");
            sb.Append("\nStored in : ");

            // The target list is named only when it is bound to an actual list value.
            if (m_bbCards != null && m_bbCards.value != null && !m_bbCards.isNone)
            {
                sb.Append('\n').Append(m_bbCards.ToString());
            }

            if (m_drawFromPlayerDeck.value)
            {
                sb.Append("\nFrom Player Deck");
            }

            return sb.ToString();
        }
    }

    protected override void OnExecute()
    {
        base.OnExecute();
        DrawCards();
    }

    #region Trait Selection

    /// <summary>
    /// Draw random characteristics cards
    /// </summary>
    private void DrawCards()
    {
        var drawnCards = new List<Card>();

        var cardCategory = m_cardCategory.value;

        switch (cardCategory)
        {
            case CustomisationCard.CustomisationType.Style:
                if (!m_customisationCardSet.isNull)
                {
                    drawnCards.AddRange(DrawStyleCards(m_customisationCardSet.value.Resolve().Cards,
                        Player.Instance.Customisation.Gender,
                        Player.Instance.Customisation.Ethnicity).ToList());
                }

                // The two sources are independent. A card present in both the linked set and the
                // player deck is collected twice and instantiated twice.
                if (m_drawFromPlayerDeck.value)
                {
                    drawnCards.AddRange(DrawStyleCards(Player.Instance.CustomisationCardSet.Cards,
                        Player.Instance.Customisation.Gender,
                        Player.Instance.Customisation.Ethnicity).ToList());
                }

                break;
            case CustomisationCard.CustomisationType.Gender:
            case CustomisationCard.CustomisationType.Origin:
            case CustomisationCard.CustomisationType.Sigil:
            case CustomisationCard.CustomisationType.Colour:
            case CustomisationCard.CustomisationType.Warpaint:
                if (!m_customisationCardSet.isNull)
                {
                    drawnCards.AddRange(DrawCardOfType(m_customisationCardSet.value.Resolve().Cards,
                        m_cardCategory.value).ToList());
                }

                if (m_drawFromPlayerDeck.value)
                {
                    drawnCards.AddRange(DrawCardOfType(Player.Instance.CustomisationCardSet.Cards,
                        m_cardCategory.value).ToList());
                }

                break;
            default:
                // Any other category aborts with NotSupportedException before any card is
                // instantiated.
                throw new System.NotSupportedException();
        }

        var deck = DeckManager.Instance.StartingDeck;
            
        foreach (var card in drawnCards)
        {
            var instantiatedCard = Card.Create(card, deck);
            instantiatedCard.CardData.InstantiatedOnDemand = true;
            
            if (m_bbCards != null && m_bbCards.value != null)
            {
                m_bbCards.value.Add(new CardLink(instantiatedCard));
            }
        }

        // Succeeds even when no card matched and nothing was instantiated.
        EndAction(true);
    }

    private IEnumerable<Card> DrawCardOfType(IEnumerable<Card> a_cards, CustomisationCard.CustomisationType a_type)
    {
        // Returns every matching card, not a random pick. The cast throws InvalidCastException if
        // the set holds a card that is not a CustomisationCard.
        return a_cards.Where(c => c != null && ((CustomisationCard)c).Type == a_type);
    }

    private IEnumerable<Card> DrawStyleCards(IEnumerable<Card> a_cards,
        PlayerGender a_gender,
        PlayerEthnicity a_ethnicity)
    {
        // Keeps Style cards whose gender equals the player's. The query is lazy and is
        // materialised by ToList in DrawCards.
        return a_cards.Where(c =>
            c != null && ((CustomisationCard)c).Type == CustomisationCard.CustomisationType.Style &&
            ((CustomisationCard)c).Gender == a_gender);
    }

    #endregion

    #region Keywords and cards

    public IEnumerable<Keyword> Keywords
    {
        get
        {
            var keywords = new HashSet<Keyword>();

            foreach (var cardSet in GetCardSets())
            {
                if (cardSet == null)
                {
                    continue;
                }

                foreach (var card in cardSet.Cards)
                {
                    // HashSet.Add returns false for a keyword already seen, so this Where both
                    // filters and records. Each keyword is yielded once across all cards, and
                    // enumeration stays lazy.
                    foreach (var keyword in card.CardData.Keywords.Where(keywords.Add))
                    {
                        yield return keyword;
                    }
                }
            }
        }
    }

    public IEnumerable<CardSet> GetCardSets()
    {
        // Yields at most one set, the resolved linked set. The player deck is never reported here.
        var cardSet = m_customisationCardSet.isNull ? null : m_customisationCardSet.value.Resolve();

        if (cardSet != null)
        {
            yield return cardSet;
        }
    }

    #endregion
}
