/*
 * Abstract component that chooses the index where a tampering card is inserted into a container.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class DeckTamperMethod : MonoBehaviour
{
	public abstract int GetIndex(CardContainer a_cardContainer, List<Card> a_tamperCards, int a_index);
}
