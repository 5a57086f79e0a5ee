/*
 * Adds one activation to the task's card when it is an encounter card, then darkens it according
 * to whether it is now complete. Any other or missing card just ends the task.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Increase Activation Count"), Category("Card")]
public class IncreaseEncounterCardActivationCount : ActionTaskCard
{
	protected override void OnExecute()
	{
		Card card = Card;
		if (card == null)
		{
			EndAction();
			return;
		}

		EncounterCard encounterCard = card as EncounterCard;
		if (encounterCard != null)
		{
			encounterCard.IncreaseActivationCount();
			encounterCard.Darken(encounterCard.Complete);
		}
		EndAction();
	}
}
