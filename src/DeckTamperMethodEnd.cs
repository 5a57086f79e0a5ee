/*
 * Insertion strategy that always returns the container's current card count, so cards are appended
 * at the end.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeckTamperMethodEnd : DeckTamperMethod
{
	public override int GetIndex(CardContainer a_cardContainer, List<Card> a_tamperCards, int a_index)
	{
		return a_cardContainer.Cards.Count;
	}
}
