/*
 * Plays start and stop effects on revealed advancement encounter cards as they move between the
 * map and the encounter container. SetCard subscribes CheckReveal to the card's reveal event, and
 * CheckReveal only records the card. The next Update compares the card's container and parent with
 * the last ones seen, stops the old location's effect and starts the new one's. OnFree
 * unsubscribes and stops the effect for the last recorded container.
 */
using UnityEngine;

public class RevealEffectCardTemplateComponent : CardTemplateComponent
{
	private EncounterCard m_revealCard;
	private CardContainer m_lastContainer = null;
	private Transform m_lastParent = null;

	public override void SetCard(Card a_card)
	{
		EncounterCard encounterCard = a_card as EncounterCard;

		if (encounterCard != null)
		{
			encounterCard.OnUpdateRevealedAppearance += CheckReveal;
			CheckReveal(encounterCard);
		}
	}

	protected override void OnFree(Card a_card)
	{
		EncounterCard encounterCard = a_card as EncounterCard;

		if (encounterCard != null)
		{
			encounterCard.OnUpdateRevealedAppearance -= CheckReveal;

			if (m_lastContainer != null)
			{
				string effectName = GetEffectName(encounterCard, m_lastContainer);
				if (effectName != null)
				{
					a_card.TriggerEffect(effectName + "_stop");
				}
				m_lastContainer = null;
				m_lastParent = null;
			}
		}
	}

	private void Update()
	{
		// Use new parent
		if (m_revealCard != null)
		{
			if (m_lastContainer != m_revealCard.Container || m_lastParent != m_revealCard.transform.parent)
			{
				string exitEffectName = GetEffectName(m_revealCard, m_lastContainer);
				if (exitEffectName != null)
				{
					m_revealCard.TriggerEffect(exitEffectName + "_stop");
				}

				// The start effect plays only when the card is parented directly under its
				// container, so a card held elsewhere gets only the stop.
				if (m_revealCard.transform.parent == m_revealCard.Container.transform)
				{
					string effectName = GetEffectName(m_revealCard, m_revealCard.Container);
					if (effectName != null)
					{
						m_revealCard.TriggerEffect(effectName + "_start");
					}
				}

				m_lastContainer = m_revealCard.Container;
				m_lastParent = m_revealCard.transform.parent;
			}

			// Clearing the pending card means each reveal notification is handled by at most one
			// Update.
			m_revealCard = null;
		}
	}

	private string GetEffectName(Card a_card, CardContainer a_cardContainer)
	{
		if (a_cardContainer is MapLayoutSlot)
		{
			return "reveal_exit_map";
		}
		else if (DeckManager.Instance && a_cardContainer == DeckManager.Instance.EncounterContainer)
		{
			return "reveal_exit_encounter";
		}
		return null;
	}

	private void CheckReveal(EncounterCard a_card)
	{
		if (a_card == null)
		{
			return;
		}

		if (!a_card.Revealed)
		{
			return;
		}

		// Only do this for advancement cards
		if (!a_card.IsAdvancementCard)
		{
			return;
		}

		m_revealCard = a_card;
	}
}
