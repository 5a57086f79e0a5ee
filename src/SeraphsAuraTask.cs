/*
 * Picks one failure chance card at random from the cards on offer and sets its appearance to the
 * configured prefab. When there is no failure card, nothing changes and the action still ends.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using UnityEngine;

[Category("Bespoke")]
[Name("Seraph's Aura")]
[System.Serializable]
public class SeraphsAuraTask : ActionTask
{
	[SerializeField]
	[HideInInspector]
	public CardAppearanceLink	m_cardAppearancePrefab;

	protected override void OnExecute()
	{
		List<ChanceCard> choices = new List<ChanceCard>();
		List<Card> cards = UI3D.Instance.CardChoice.Container.Cards;
		for (int i = 0; i < cards.Count; i++)
		{
			ChanceCard chanceCard = cards[i] as ChanceCard;
			if (chanceCard != null && chanceCard.ChanceType == ChanceType.Failure)
			{
				choices.Add(chanceCard);
			}
		}

		if (choices.Count > 0)
		{
			// Random.Range with int arguments excludes the upper bound, so the index always falls
			// within choices.
			int replacementCardIndex = UnityEngine.Random.Range(0, choices.Count);
			choices[replacementCardIndex].Appearance = m_cardAppearancePrefab.Resolve();
		}

		EndAction();
	}
}
