/*
 * Condition on the chosen card's token, picked the same way as in the other card conditions. Cards
 * without a TokenOwner fail.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TraitCondition_PlayerHasToken", menuName = "Fentera/Traits/Conditions/Player Has Token")]
public class TraitCondition_Token : TraitCondition
{
    [SerializeField]
    private CardLink m_cardLink;

    [SerializeField]
    private bool m_playerHasToken = false;

    public override bool Validate(Card a_card)
    {
        Card card = a_card; 
        if (!m_useOwnerAsCard)
        {
            card = m_cardLink.Resolve();
        }

        if (card == null || ProfileManager.Instance == null)
            return false;

        if (card.TokenOwner != null)
        {
            bool playerHasToken = TokenOwner.CanGiveTokens(card.TokenOwner, ProfileManager.Instance.Profile);
            // The local value is CanGiveTokens, so the condition passes when it differs from
            // m_playerHasToken. With the flag set, it passes when the token is held, bet or
            // pending, or has no rewards.
            return playerHasToken == !m_playerHasToken;
        }

        return false;
    }
}
