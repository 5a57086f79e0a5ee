/*
 * Removes one matching card per linked prefab from the live deck and destroys its game object.
 * Prefabs that resolve to null, or that have no match, are skipped.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("Card")]
[Name("Destroy Cards By Prefab")]
public class DestroyCardsByPrefab : ActionTask
{
	[SerializeField, HideInInspector]
	public BBParameter<List<CardLink>> m_cardPrefabs = new BBParameter<List<CardLink>>();

	protected override void OnExecute()
	{
		for (int i = 0; i < m_cardPrefabs.value.Count; ++i)
		{
			CardLink cardLink = m_cardPrefabs.value[i];
			Card card = cardLink.Resolve();
			if (card != null)
			{
				// Find the card collection where the card is
				CardContainer cardContainer = DeckManager.Instance.GetDefaultContainer(card.CardType);
				
				// Matches on CardData.Id, so only the first instance sharing the prefab's id is
				// removed for each link.
				Card existingCard = cardContainer.Cards.FirstOrDefault(c => c.CardData.Id == card.CardData.Id);
				// Falls back to the refill container when the default container holds no match.
				if (existingCard == null && cardContainer.RefillContainer != null)
				{
					cardContainer = cardContainer.RefillContainer;
					existingCard = cardContainer.Cards.FirstOrDefault(c => c.CardData.Id == card.CardData.Id);
				}
				if (existingCard != null)
				{
					cardContainer.RemoveCard(existingCard, 0f);
					ObjectUtils.Destroy(existingCard.gameObject);
				}
			}
		}

		EndAction();
	}
}
