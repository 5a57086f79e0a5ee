using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Clears a map layout at the end of a level: slot by slot, a short interval apart, the cards go
/// to their discard decks (or to one given container) and the spices are destroyed. The callback
/// runs once every card has arrived.
/// </summary>
public class MapDiscard : MonoBehaviour
{
	public class DiscardData
	{
		/// <summary>
		/// Where every card goes; null sends each to its own discard deck.
		/// </summary>
		public CardContainer Container;

		/// <summary>
		/// Whether the receiving container lays the cards out as they arrive.
		/// </summary>
		public bool Arrange = true;
	}

	[SerializeField]
	private float m_slotInterval = 0.05f;

	[SerializeField]
	private float m_cardDuration = 0.5f;

	public void Execute(List<MapLayoutSlot> a_slots, DiscardData a_data, Action a_callback)
	{
		StartCoroutine(DoExecute(a_slots, a_data, a_callback));
	}

	IEnumerator DoExecute(List<MapLayoutSlot> a_slots, DiscardData a_data, Action a_callback)
	{
		int pending = 0;

		for (int i = 0; i < a_slots.Count; i++)
		{
			MapLayoutSlot slot = a_slots[i];

			List<Spice> spices = new List<Spice>(slot.Spices);
			for (int s = 0; s < spices.Count; s++)
			{
				spices[s].Destroy();
			}

			List<Card> cards = new List<Card>(slot.Cards);
			for (int c = 0; c < cards.Count; c++)
			{
				pending++;
				Card.Discard(new Card.DealData
				{
					Card = cards[c],
					ToContainer = a_data.Container,
					Duration = m_cardDuration,
					Arrange = a_data.Arrange,
					Callback = (card, container) => pending--,
				});
			}

			if (m_slotInterval > 0f)
			{
				yield return new WaitForSeconds(m_slotInterval);
			}
		}

		while (pending > 0)
		{
			yield return null;
		}

		if (a_callback != null)
		{
			a_callback();
		}
	}
}
