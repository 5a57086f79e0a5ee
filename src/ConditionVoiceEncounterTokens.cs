/*
 * Passes when the current challenge's encounter deck is non-empty and at least half its cards can
 * give tokens; e.g. 3 of 5 giving makes 3 < 2 false and passes, while 2 of 5 fails.
 */
using UnityEngine;

//================================================================================

public class ConditionVoiceEncounterTokens : Condition
{
	public override bool Check()
	{
		// get our challenge data
		int a_count = 0;
		AssetManager.AssetLibrary<Card> a_cards = AssetManager.Instance.Cards;
		var a_cardDatas = Challenge.Instance.Data.PlayerDeckData.EncounterCardData;
		for (int i = 0; i < a_cardDatas.Count; i++)
		{
			var a_cardData = a_cardDatas[i];
			Card a_card = a_cards.GetById(a_cardData.Id);
			// Ids not found in the card library count as cards that give no tokens.
			if (a_card != null && a_card.CanGiveTokens)
			{
				a_count++;
			}
		}
		
		// pass?
		return (a_cardDatas.Count > 0) && !(a_count < (a_cardDatas.Count - a_count));
	}
}
