/*
 * Base component whose ApplyConfig sets up sorting behaviour on a card.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class CardSortConfig : MonoBehaviour
{
	public abstract void ApplyConfig(Card a_card);
}
