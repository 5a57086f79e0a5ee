using System.Collections.Generic;

/// <summary>
/// Fills a deck up to its limit with the recommended cards: first the cards the challenge
/// recommends, then up to NewCardQuota cards the player has not seen, then up to TokenCardQuota
/// cards that can still give tokens, then the rest in source order. Deprecated cards and cards
/// that fail the deck's requirements are never taken.
/// </summary>
public class RecommendedDeckGenerator<T> : DeckGenerator<T> where T : Card
{
	public RecommendedDeckGenerator(Data a_data) : base(a_data)
	{
	}

	public override List<Card> Generate()
	{
		List<Card> added = new List<Card>();
		List<T> candidates = GetSourceCards();
		Challenge.DeckRecommendationConfig config = m_data.DeckRecommendationConfig;

		if (config != null)
		{
			foreach (Card deprecated in config.DeprecatedCards)
			{
				if (deprecated != null)
				{
					candidates.RemoveAll(c => c.CardData.Id == deprecated.CardData.Id);
				}
			}
			foreach (Card recommended in config.RecommendedCards)
			{
				if (recommended != null)
				{
					T card = candidates.Find(c => c.CardData.Id == recommended.CardData.Id);
					Take(card, candidates, added);
				}
			}
			int newCards = 0;
			for (int i = 0; i < candidates.Count && newCards < config.NewCardQuota; i++)
			{
				T card = candidates[i];
				if (m_data.ProfileData != null && !Card.IsSeen(card, m_data.ProfileData) && Take(card, candidates, added))
				{
					newCards++;
					i--;
				}
			}
			int tokenCards = 0;
			for (int i = 0; i < candidates.Count && tokenCards < config.TokenCardQuota; i++)
			{
				T card = candidates[i];
				if (m_data.ProfileData != null && card.TokenOwner != null && TokenOwner.CanGiveTokens(card.TokenOwner, m_data.ProfileData) && Take(card, candidates, added))
				{
					tokenCards++;
					i--;
				}
			}
		}

		for (int i = 0; i < candidates.Count && m_data.DeckData.Count < m_data.DeckLimit; i++)
		{
			if (Take(candidates[i], candidates, added))
			{
				i--;
			}
		}

		Log("Added " + added.Count + " cards, deck holds " + m_data.DeckData.Count + "/" + m_data.DeckLimit);
		return added;
	}

	/// <summary>
	/// Adds the card to the deck if it can go in; a card taken leaves the candidates.
	/// </summary>
	private bool Take(T a_card, List<T> a_candidates, List<Card> a_added)
	{
		if (a_card == null || !TryAdd(a_card))
		{
			return false;
		}
		a_candidates.Remove(a_card);
		a_added.Add(a_card);
		return true;
	}
}
