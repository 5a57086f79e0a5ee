/*
 * While a chance card task is running, changes the appearance of one randomly picked curse
 * modifier card or pain fortune card among the cards on offer. If no chance card task is running,
 * or no card qualifies, nothing changes. The action ends immediately in each of these cases.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using UnityEngine;

[Category("Bespoke")]
[Name("Ring of Precaution")]
[System.Serializable]
public class RingOfPrecautionTask : ActionTask
{
	[SerializeField]
	[HideInInspector]
	public CardAppearanceLink	m_cardAppearancePrefab;

	protected override void OnExecute()
	{
		ChanceCardTask task = ChanceCardTask.RunningTask;
		if (task == null)
		{
			EndAction();
			return;
		}
		
		List<Card> choices = new List<Card>();
		List<Card> cards = UI3D.Instance.CardChoice.Container.Cards;
		for (int i = 0; i < cards.Count; i++)
		{
			// Each card is tested as a modifier first, and it is tested as a fortune card only if
			// that test does not match.
			ModifierCard modifierCard = cards[i] as ModifierCard;
			if (modifierCard != null && modifierCard.Type == ModifierCard.ModifierType.Curse)
			{
				choices.Add(modifierCard);
				continue;
			}

			FortuneCard fortuneCard = cards[i] as FortuneCard;
			if (fortuneCard != null && fortuneCard.Type == FortuneCard.FortuneType.Pain)
			{
				choices.Add(fortuneCard);
			}
		}

		if (choices.Count == 0)
		{
			EndAction();
			return;
		}

		// Random.Range with int arguments excludes the maximum, so the index is a valid
		// position in choices once it is non-empty.
		int replacementCardIndex = UnityEngine.Random.Range(0, choices.Count);
		choices[replacementCardIndex].Appearance = m_cardAppearancePrefab.Resolve();

		EndAction();
	}
}
