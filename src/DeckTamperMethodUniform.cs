/*
 * Insertion strategy that spreads tampering cards at evenly spaced positions through the
 * container.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeckTamperMethodUniform : DeckTamperMethod
{
	public override int GetIndex(CardContainer a_cardContainer, List<Card> a_tamperCards, int a_index)
	{
		// For example, with 10 cards, index 2 and 4 tamper cards, the step is floor(8/4) = 2, so
		// the method returns 4.
		int increment = Mathf.FloorToInt((a_cardContainer.Cards.Count - a_index) / (float)a_tamperCards.Count);
		return increment * a_index;
	}
}
