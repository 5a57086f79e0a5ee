using System.Collections.Generic;
using Fentera.Data;
using UnityEngine;

/// <summary>
/// Builds one of the player's decks (its deck data, DeckData) from source cards of type T. The
/// owner is told of every entry added or removed.
/// </summary>
public abstract class DeckGenerator<T> where T : Card
{
	public class Data
	{
		/// <summary>
		/// Names the generator in the log.
		/// </summary>
		public string Title;

		public ProfileData ProfileData;

		public IPlayerDeckDataOwner Owner;

		/// <summary>
		/// The player's card instances the deck is built from; only those of type T count.
		/// </summary>
		public List<Card> SourceCards = new List<Card>();

		public List<CardData> DeckData = new List<CardData>();

		public int DeckLimit;

		public Challenge.DeckRecommendationConfig DeckRecommendationConfig;

		public List<Dungeon.CardRarityRule> RarityRules = new List<Dungeon.CardRarityRule>();
	}

	protected readonly Data m_data;

	protected DeckGenerator(Data a_data)
	{
		m_data = a_data;
	}

	/// <summary>
	/// Builds the deck and returns the cards it added.
	/// </summary>
	public abstract List<Card> Generate();

	/// <summary>
	/// The source cards of type T, in source order.
	/// </summary>
	protected List<T> GetSourceCards()
	{
		List<T> cards = new List<T>();
		for (int i = 0; i < m_data.SourceCards.Count; i++)
		{
			T card = m_data.SourceCards[i] as T;
			if (card != null)
			{
				cards.Add(card);
			}
		}
		return cards;
	}

	/// <summary>
	/// Adds a copy of the card's data to the deck when the deck has room and the card passes the
	/// deck's requirements (rarity rules, companion requirement).
	/// </summary>
	protected bool TryAdd(Card a_card)
	{
		if (m_data.DeckData.Count >= m_data.DeckLimit || PlayerDeckUtils.ContainsCard(m_data.DeckData, a_card))
		{
			return false;
		}
		if (PlayerDeckUtils.CheckRequirements(a_card, m_data.Owner, m_data.DeckData, m_data.RarityRules) != null)
		{
			return false;
		}
		PlayerDeckUtils.AddCardData(new CardData(a_card.CardData), m_data.Owner, m_data.DeckData);
		return true;
	}

	protected void Log(string a_message)
	{
		Debug.Log("[" + m_data.Title + "] " + a_message);
	}
}
