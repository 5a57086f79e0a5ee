/*
 * Shows a shard model on a card's template while the card reports a shard appearance, and removes
 * the model when it no longer does. SetCard refreshes and registers with ShardManager, the bet,
 * return and win handlers all lead into Refresh, and OnFree unregisters and destroys the model.
 */
using UnityEngine;

public class ShardCardTemplateComponent : CardTemplateComponent
{
	private Card m_card = null;
	private Model m_currentShardAppearance = null;
	
	public override void SetCard(Card a_card)
	{
		m_card = a_card;
		Refresh(m_card);		
		ShardManager.Instance.Add(this);
	}

	protected override void OnFree(Card a_card)
	{
		if(ShardManager.Instance)
		{
			ShardManager.Instance.Remove(this);
		}
		m_card = null;
		ClearShardModels();
	}

	public void OnCardBet(Card a_card)
	{
		// Bet and return refresh only for the same card instance, while a win refreshes for any
		// card and relies on Refresh's Id check.
		if(a_card.CardData.InstanceId == m_card.CardData.InstanceId)
		{
			Refresh(a_card);
		}
	}

	public void OnCardReturn(Card a_card)
	{
		if(a_card.CardData.InstanceId == m_card.CardData.InstanceId)
		{
			Refresh(a_card);
		}
	}
	
	public void OnCardWin(Card a_card)
	{
		Refresh(a_card);
	}

	public void Refresh(Card a_card)
	{
		// This matches by Id rather than InstanceId, so another copy of the same card can drive
		// this display. A model is spawned only when none exists, so a changed appearance keeps
		// the current model.
		if(a_card.CardData.Id == m_card.CardData.Id)
		{
			TokenAppearance appearance = a_card.GetShardAppearance();
			if(appearance != null)
			{
				if(m_currentShardAppearance == null)
				{
					Transform spawnedModelPos = a_card.CardTemplate.AnimatedProp.Model.FindAttachNode("shard_scale");
					m_currentShardAppearance = SpawnShardModel(appearance, a_card, spawnedModelPos);
				}
			}
			else
			{
				if(m_currentShardAppearance != null)
				{
					ObjectUtils.Destroy(m_currentShardAppearance.gameObject);
					m_currentShardAppearance = null;
				}
			}
		}		
	}
	
	private Model SpawnShardModel(TokenAppearance a_appearance, Card a_card, Transform transformPos)
	{
		Model r_model = Model.CreateFromPool(a_appearance.ModelPrefab, transformPos, a_card.CardTemplate.AnimatedProp);
		r_model.Animator.SetTrigger("idle_card");
		
		return r_model;
	}

	private void ClearShardModels()
	{
		if (m_currentShardAppearance != null)
		{
			ObjectUtils.Destroy(m_currentShardAppearance.gameObject);
			m_currentShardAppearance = null;
		}
	}
}
