/*
 * Expects the active voice line's parameters to be exactly a Card followed by a DeckBuilderMode.
 * It passes when the card appears in at least m_deckCount challenge decks of the matching kind in
 * the profile.
 */
using UnityEngine;

//================================================================================

public class ConditionVoiceCardInPlayerDecks : Condition
{
	[SerializeField]
	private int m_deckCount = 6;
	
	public override bool Check()
	{
		// check that we have 2 parameters
		object[] a_params = Voice.Instance.ActiveParams;
		if (a_params == null || a_params.Length != 2)
		{
			return false;
		}

		// check if parameter is a card
		Card a_card = a_params[0] as Card;
		if (a_card == null)
		{
			return false;
		}

		// check if second parameter is a deck builder mode
		DeckBuilderMode a_deckBuilderMode = a_params[1] as DeckBuilderMode;
		if (a_deckBuilderMode == null)
		{
			return false;
		}
		
		// Only encounter and equipment deck builders are handled; any other mode fails here.
		bool a_encounterCheck = a_deckBuilderMode is EncounterDeckBuilderMode;
		bool a_equipmentCheck = a_deckBuilderMode is EquipmentDeckBuilderMode;
		
		if (!a_encounterCheck && !a_equipmentCheck)
		{
			return false;
		}

		// loop through all challenges to count occurances of card
		int a_cardInDeckCount = 0;
		
		var challengeDatas = ProfileManager.Instance.Profile.ChallengeData;
		// Each challenge counts at most once however many copies it holds; e.g. with the default
		// 6, the card found in 6 of 8 challenges' lists passes, and in 5 it fails.
		for (int i = 0; i < challengeDatas.Count; i++)
		{
			var a_challengeData = challengeDatas[i];
			System.Collections.Generic.List<Fentera.Data.CardData> a_cards;
			
			if (a_encounterCheck)
			{
				a_cards = a_challengeData.PlayerDeckData.EncounterCardData;
				if (Check(a_card.CardData.Id, a_cards))
				{
					++a_cardInDeckCount;
				}
			}
			else if (a_equipmentCheck)
			{
				a_cards = a_challengeData.PlayerDeckData.EquipmentCardData;
				if (Check(a_card.CardData.Id, a_cards))
				{
					++a_cardInDeckCount;
				}
			}
			else
			{
				throw new System.NotSupportedException();
			}
		}

		return a_cardInDeckCount >= m_deckCount;
	}

	/// <summary>
	/// A linear scan comparing card ids by string equality; an empty list returns false.
	/// </summary>
	private bool Check(string a_cardId, System.Collections.Generic.List<Fentera.Data.CardData> a_cards)
	{
		int a_count = a_cards.Count;
		for (int i = 0; i < a_count; ++i)
		{
			if (a_cardId == a_cards[i].Id)
			{
				return true;
			}
		}
		
		return false;
	}
}
