using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks a card as added to the map on a slot (the card's data keeps the mark, so a loaded card
/// gets the component back). Apply deals the marked cards onto their slots.
/// </summary>
public class MapAppendage : MonoBehaviour
{
	[SerializeField] private float m_dealDuration = 0.5f;

	private MapLayoutSlot m_slot;

	/// <summary>
	/// Marks the card as going to the slot.
	/// </summary>
	public static MapAppendage Create(Card a_card, MapLayoutSlot a_slot)
	{
		MapAppendage appendage = a_card.GetComponent<MapAppendage>();
		if (appendage == null)
		{
			appendage = a_card.gameObject.AddComponent<MapAppendage>();
		}
		appendage.m_slot = a_slot;
		a_card.CardData.MapAppendage = true;
		return appendage;
	}

	public static void Apply(MapAppendage a_appendage, Map a_map, Action a_callback, bool a_instant, bool a_revealed)
	{
		Apply(new List<MapAppendage> { a_appendage }, a_map, a_callback, a_instant, a_revealed);
	}

	/// <summary>
	/// Deals every card to its slot, face up when a_revealed, at once when a_instant. a_callback
	/// follows when the last card has arrived; the map's selectables are refreshed then.
	/// </summary>
	public static void Apply(List<MapAppendage> a_appendages, Map a_map, Action a_callback, bool a_instant, bool a_revealed)
	{
		int remaining = a_appendages.Count;
		if (remaining == 0)
		{
			Arrived(a_map, a_callback);
			return;
		}

		foreach (MapAppendage appendage in a_appendages)
		{
			Card card = appendage.GetComponent<Card>();
			card.Flipped = !a_revealed;
			float duration = a_instant ? 0f : appendage.m_dealDuration;
			Card.Deal(card, appendage.m_slot, duration, (c, container) =>
			{
				remaining--;
				if (remaining == 0)
				{
					Arrived(a_map, a_callback);
				}
			});
		}
	}

	private static void Arrived(Map a_map, Action a_callback)
	{
		a_map.RefreshSelectables();
		if (a_callback != null)
		{
			a_callback();
		}
	}
}
