/*
 * Shows an equipment card's required fame and whether it is met, and hides itself when no fame is
 * needed.
 */
using UnityEngine;

public class CardInfoFameRequirement : CardInfoComponent
{
	[SerializeField]
	private UILabel m_label = null;

	[SerializeField]
	private GameObject[] m_passState = null;

	[SerializeField]
	private GameObject m_failState = null;

	public override void SetCard(Card a_card, CardInfoPanel a_cardInfoPanel)
	{
		var card = a_card as EquipmentCard;
		if (card != null)
		{
			if (card.RequiredFame > 0)
			{
				gameObject.SetActive(true);
				m_label.text = card.RequiredFame.ToString();


				// On the challenge map the requirement always counts as met. Elsewhere the
				// player's current fame must reach it, so 10 fame meets a requirement of 10.
				var passed = Game.Instance.ActiveGameState is GameState_ChallengeMap;
				if (!passed)
					passed = Player.Instance != null && Player.Instance.Fame.Get() >= card.RequiredFame;

				foreach (var bg in m_passState)
					bg.SetActive(passed);
				// The fail state is optional, while every pass-state object is toggled.
				if (m_failState != null) m_failState.SetActive(!passed);
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
	}	
}
