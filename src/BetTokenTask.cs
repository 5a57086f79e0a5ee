using UnityEngine;
using System.Collections;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Name("Bet Token")]
public class BetTokenTask : ActionTaskCard
{
	protected override void OnExecute()
	{
		base.OnExecute();
		
		StartCoroutine(BetToken());
	}

	private IEnumerator BetToken()
	{
		// A token is placed only when this card is the current encounter. In every other case the
		// action ends at once.
		if (Card == Encounter.Instance.Card)
		{
			// Place token and wait for the task to complete.
			yield return TokenManager.Instance.PlaceAndWaitForBet(Card, true);			
		}

		EndAction();
	}
}
