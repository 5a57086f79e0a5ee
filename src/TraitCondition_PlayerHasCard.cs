/*
 * Condition that passes when the player's deck or loadout holding a card with the chosen card's
 * data Id matches m_playerHasCard. The chosen card is the passed card when m_useOwnerAsCard is
 * set, and the linked card otherwise.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TraitCondition_PlayerHasCard", menuName = "Fentera/Traits/Conditions/Player Has Card")]
public class TraitCondition_PlayerHasCard : TraitCondition
{
    [SerializeField]
    private CardLink m_cardLink;

    [SerializeField]
    private bool m_playerHasCard = false;

    public override bool Validate(Card a_card)
    {
        Card card = a_card;
        if (!m_useOwnerAsCard)
        {
            card = m_cardLink.Resolve();
        }
        
        // A missing card or deck set fails, whatever m_playerHasCard is set to.
        if (card == null || Player.Instance == null || Player.Instance.DeckCardSet == null)
            return false;

        bool hasCard = Player.Instance.DeckCardSet.Cards.Exists(c => c.CardData.Id == card.CardData.Id) ||
            Player.Instance.LoadoutCardSet.Cards.Exists(c => c.CardData.Id == card.CardData.Id);

        return hasCard == m_playerHasCard;
    }
}
