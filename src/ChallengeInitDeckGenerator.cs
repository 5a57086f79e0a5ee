using System.Collections.Generic;
using Fentera.Data;

/// <summary>
/// Brings a saved deck up to date with the player's cards when a challenge starts: entries whose
/// card instance the player no longer has (or that are not of type T) leave the deck, and the
/// others are refreshed from their card, keeping the deck's own rarity override.
/// </summary>
public class ChallengeInitDeckGenerator<T> : DeckGenerator<T> where T : Card
{
	public ChallengeInitDeckGenerator(Data a_data) : base(a_data)
	{
	}

	/// <summary>
	/// Adds nothing, so the result is always empty.
	/// </summary>
	public override List<Card> Generate()
	{
		List<T> sourceCards = GetSourceCards();
		List<CardData> deckData = m_data.DeckData;
		for (int i = deckData.Count - 1; i >= 0; i--)
		{
			CardData entry = deckData[i];
			T card = sourceCards.Find(c => c.CardData.InstanceId == entry.InstanceId);
			if (card == null)
			{
				Log("Removing " + entry.Id + " (" + entry.InstanceId + "), no longer held");
				PlayerDeckUtils.RemoveCardData(entry, m_data.Owner, deckData);
			}
			else
			{
				CardData refreshed = new CardData(card.CardData);
				refreshed.OverrideRarity = entry.OverrideRarity;
				refreshed.ResetOverrideOnDiscard = entry.ResetOverrideOnDiscard;
				deckData[i] = refreshed;
			}
		}
		return new List<Card>();
	}
}
