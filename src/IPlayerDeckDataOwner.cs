using System.Collections.Generic;
using Fentera.Data;

/// <summary>
/// Owns the player's decks (the challenge): it is told of every card added to or removed from one
/// of them and says which cards count as hard-mode cards.
/// </summary>
public interface IPlayerDeckDataOwner
{
	PlayerDeckData PlayerDeckData { get; }

	bool IsHardModeCard(CardData a_cardData);

	void OnCardDataAddedToDeck(CardData a_cardData, List<CardData> a_cardDataList);

	void OnCardDataRemovedFromDeck(CardData a_cardData, List<CardData> a_cardDataList);
}
