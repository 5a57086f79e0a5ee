/*
 * Spawns and removes token models on a card's template to match the card's token state. SetCard
 * refreshes and registers with TokenManager, the bet, return and win handlers route to
 * OnTokenSpriteRefresh, and OnFree unregisters and clears every model. Challenge cards can carry
 * two models, an owner token and a reward token, while other cards carry at most one.
 */
using UnityEngine;
using System;

public class TokenCardTemplateComponent : CardTemplateComponent
{
	private Card m_card = null;
	private Model m_currentTokenInstance = null;
	private Model m_challengeTokenInstance = null;
	
	public override void SetCard(Card a_card)
	{
		m_card = a_card;
		OnTokenSpriteRefresh(a_card);
		TokenManager.Instance.Add(this);
	}

	protected override void OnFree(Card a_card)
	{
		if(TokenManager.Instance)
		{
			TokenManager.Instance.Remove(this);
		}
		m_card = null;
		ClearTokenModels();
	}

	public void OnCardBet(Card a_card)
	{
		if(a_card.CardData.InstanceId == m_card.CardData.InstanceId)
		{
			OnTokenSpriteRefresh(a_card);
		}
	}

	public void OnCardReturn(Card a_card)
	{
		if(a_card.CardData.InstanceId == m_card.CardData.InstanceId)
		{
			OnTokenSpriteRefresh(a_card);
		}
	}
	
	public void OnCardWin(Card a_card)
	{
		OnTokenSpriteRefresh(a_card);
	}

	public void OnTokenSpriteRefresh(Card a_card)
	{
		// Ids are compared rather than instances, so any copy of the bound card's data updates
		// this display.
		if(a_card.CardData.Id == m_card.CardData.Id)
		{
			if(a_card is ChallengeCard)
			{
				ChallengeCard card = a_card as ChallengeCard;
				// The owner token shows only while there is an owner, the card can give tokens,
				// and that token instance is not in TokenManager's pending list; otherwise any
				// existing model is destroyed.
				if(card.TokenOwner != null && card.CanGiveTokens && !TokenManager.Instance.PendingChallengeTokens.Contains(card.TokenOwner.TokenInstance))
				{
					// A model is spawned only when none exists, so repeated refreshes don't stack
					// duplicates, and a changed appearance doesn't replace one already shown.
					if(m_currentTokenInstance == null)
					{
						Transform spawnedModelPos = a_card.CardTemplate.AnimatedProp.Model.FindAttachNode("token_scale");
						m_currentTokenInstance = SpawnTokenModel(card.TokenOwner.AppearancePrefab, a_card, spawnedModelPos);
					}
				}
				else
				{
					if(m_currentTokenInstance != null)
					{
						DestroyImmediate(m_currentTokenInstance.gameObject);
						m_currentTokenInstance = null;
					}
				}
							
				if(card.ChallengeRewardToken != null && card.CanGiveRewards && !TokenManager.Instance.PendingChallengeTokens.Contains(card.ChallengeRewardToken.TokenInstance))
				{
					if(m_challengeTokenInstance == null)
					{
						// When an owner token is already shown, the reward token uses the silver
						// attach node so the two models take separate slots: with an owner present
						// it uses token_scale_silver, and with none it uses token_scale.
						Transform spawnedModelPos = a_card.CardTemplate.AnimatedProp.Model.FindAttachNode(m_currentTokenInstance != null ? "token_scale_silver" : "token_scale");
						m_challengeTokenInstance = SpawnTokenModel(card.ChallengeRewardToken.AppearancePrefab, a_card, spawnedModelPos);
					}
				}
				else
				{
					if(m_challengeTokenInstance != null)
					{
						DestroyImmediate(m_challengeTokenInstance.gameObject);
						m_challengeTokenInstance = null;
					}
				}
			}
			else
			{
				TokenAppearance appearance = a_card.GetTokenAppearance();
				if(appearance != null)
				{
					if(m_currentTokenInstance == null)
					{
						Transform spawnedModelPos = a_card.CardTemplate.AnimatedProp.Model.FindAttachNode("token_scale");
						m_currentTokenInstance = SpawnTokenModel(appearance, a_card, spawnedModelPos);
					}
				}
				else
				{
					if(m_currentTokenInstance != null)
					{
						ObjectUtils.Destroy(m_currentTokenInstance.gameObject);
						m_currentTokenInstance = null;
					}
				}
			}
		}		
	}
	
	private Model SpawnTokenModel(TokenAppearance a_appearance, Card a_card, Transform transformPos)
	{
		Model r_model = Model.CreateFromPool(a_appearance.ModelPrefab, transformPos, a_card.CardTemplate.AnimatedProp);
		r_model.Animator.SetTrigger("idle_card");
		
		return r_model;
	}

	private void ClearTokenModels()
	{
		if(m_challengeTokenInstance != null)
		{
			DestroyImmediate(m_challengeTokenInstance.gameObject);
			m_challengeTokenInstance = null;
		}
		
		if(m_currentTokenInstance != null)
		{
			ObjectUtils.Destroy(m_currentTokenInstance.gameObject);
			m_currentTokenInstance = null;
		}
	}
}
