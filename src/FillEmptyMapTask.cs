/*
 * Fills every empty grid cell of the map with copies of one encounter card. If the layout has
 * fewer slots than grid cells, a first card is created and optionally shown in the card zoom. On
 * confirm, missing slots are created, one card is made per empty slot, and all cards move to the
 * map as appendages, with the action ending on arrival. GetCards exposes the prefab through
 * ICardHolder.
 */
using System.Collections.Generic;
using Fentera.Data;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Fill Empty Map")]
[Category("Map")]
public class FillEmptyMapTask : ActionTask, ICardHolder
{
	//
	// Public
	//
	[SerializeField, HideInInspector] public bool m_skipZoom = false;

	/// <summary>
	/// Passed inverted as the last argument of MapAppendage.Apply.
	/// </summary>
	[SerializeField, HideInInspector] public bool m_hidden = false;

	/// <summary>
	/// When set, each placed encounter card has its activation count increased before it moves.
	/// </summary>
	[SerializeField, HideInInspector] public bool m_complete = false;

	[SerializeField, HideInInspector] public CardLink m_encounterCardPrefab = new CardLink();

	[SerializeField, HideInInspector] public BBParameter<List<CardLink>> m_bbNewCards = new BBParameter<List<CardLink>>();

	//
	// Private
	//
	private List<Card> m_cards = new List<Card>();

	protected override void OnExecute()
	{
		MapLayout layout = Map.Instance.MapLayout;
		int totalSlots = layout.GridWidth * layout.GridHeight;
		// Only the slot count is checked. Example: a 4x3 grid has 12 cells, so 12 existing slots
		// end the action even if some of them hold no cards.
		bool fill = layout.Slots.Count < totalSlots;

		if (fill)
		{
			// This first card comes from the encounter deck; the extra cards in OnUnzoom are
			// created in the zoom container.
			Card card = Card.Create(m_encounterCardPrefab.Resolve(), DeckManager.Instance.EncounterDeck, true);
            card.CardData.InstantiatedOnDemand = true;

			if (m_skipZoom)
			{
				OnUnzoom(card);
			}
			else
			{
				UI3D.Instance.CardZoom.Zoom(new CardZoom.ZoomData
				{
					Card = card,
					ConfirmAction = this.OnUnzoom,
					ConfirmText = UIStrings.Instance.Continue
				});
			}
		}
		else
		{
			EndAction(true);
		}
	}

	protected override string info
	{
		get { return "Fill empty slots on the map with: " + m_encounterCardPrefab.Resolve(); }
	}


	//
	// Private Methods
	//
	private void OnUnzoom(Card a_card)
	{
		UISelection.UnlockGroup(a_card.Selectable);
		UISelection.BlockSelection(a_card.Selectable);

		List<MapLayoutSlot> emptySlots = new List<MapLayoutSlot>();
		Map map = Map.Instance;
		MapLayout layout = map.MapLayout;
		
		// Get a list of empty slots which we can fill with encounters
		for (int x = 0; x < layout.GridWidth; x++)
		{
			for (int y = 0; y < layout.GridHeight; y++)
			{
				Vector2 gridPos = new Vector2(x, y);
				MapLayoutSlot slot = layout.GetSlot(gridPos);

				// A missing cell gets a new slot restricted to encounters, so it is filled like an
				// existing empty slot.
				if (slot == null)
				{
					MapSlotData data = new MapSlotData();
					data.AllowedCategories = MapLayoutSlot.Category.Encounter;

					slot = layout.CreateSlot(x, y, data);
					emptySlots.Add(slot);
				}
				else if (slot.Cards.Count == 0)
				{
					emptySlots.Add(slot);
				}
			}
		}

		m_cards.Clear();
		m_cards.Add(a_card);
		
		// Starts at 1 because a_card takes the first empty slot, which makes the card count equal
		// to the empty slot count.
		for (int i = 1; i < emptySlots.Count; i++)
		{
			Card newCard = Card.Create(m_encounterCardPrefab.Resolve(), UI3D.Instance.CardZoom.Container, unique: true);
            newCard.CardData.InstantiatedOnDemand = true;
            m_cards.Add(newCard);
		}

		// Setup the transition to return all cards
		List<MapAppendage> appendages = new List<MapAppendage>();
		for (int i = 0; i < m_cards.Count; i++)
		{
			Card card = m_cards[i];
			MapLayoutSlot targetSlot = emptySlots[i];

			if (m_complete)
			{
				EncounterCard encounter = card as EncounterCard;
				if (encounter != null)
				{
					encounter.IncreaseActivationCount();
				}
			}
			MapAppendage appendage = MapAppendage.Create(card, targetSlot);

			// Add to the list
			appendages.Add(appendage);

			// Optional output, skipped when unbound.
			if(m_bbNewCards != null && m_bbNewCards.value != null)
            {
				m_bbNewCards.value.Add(new CardLink(card));
			}
		}

		// The arrival callback ends the action.
		MapAppendage.Apply(appendages, map, OnMapAppendagesArrived, false, !m_hidden);
	}

	private void OnMapAppendagesArrived()
	{
		EndAction(true);
	}

	/// <summary>
	/// Yields nothing when the link resolves to null.
	/// </summary>
	public IEnumerable<Card> GetCards()
	{
		Card card = m_encounterCardPrefab.Resolve();

		if (card != null)
		{
			yield return card;
		}
	}
}
