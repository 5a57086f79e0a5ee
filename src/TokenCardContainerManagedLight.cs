/*
 * Adds a top-card condition to the container rule: the light shows only if the top card's token
 * flag equals m_OnIfTrue, or for a challenge card either its token or reward flag does. Arrivals
 * replay the pending look only when this holds; an empty container fails it.
 */
using UnityEngine;

public class TokenCardContainerManagedLight : CardContainerManagedLight
{
	[SerializeField] private bool m_OnIfTrue;
	
	public override bool CanShow { get { return base.CanShow && ValidateCondition(); } }

	protected override void HandleOnCardArrivedEvent(Card a_card)
	{
		if( IsOn && m_cardContainer.Cards.Count > 0 && ValidateCondition() )
		{
			ApplyPending();
		}
	}
	
	private bool ValidateCondition()
	{
		Card card = m_cardContainer.TopCard;
		
		if( card != null )
		{
			if( card is ChallengeCard )
			{
				ChallengeCard ourCard = card as ChallengeCard;
				
				bool rewardCondition	= ourCard.CanGiveRewards == m_OnIfTrue;
				bool tokenCondition		= ourCard.CanGiveTokens == m_OnIfTrue;
						
				return tokenCondition || rewardCondition;
			}
			
			return card.CanGiveTokens == m_OnIfTrue;
		}
		
		return false;
	}
}
