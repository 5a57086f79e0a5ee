using System;

/// <summary>
/// Equips and unequips the player's companion card.
/// </summary>
public static class PlayerCompanion
{
	/// <summary>
	/// Makes the card the player's companion and deals it into the companion hand.
	/// </summary>
	public static void Equip(CompanionCard a_card, Action<Card, CardContainer> a_callback, float a_duration)
	{
		Player.Instance.CompanionCard = a_card;
		Card.Deal(a_card, DeckManager.Instance.PlayerCompanionHand.Container, a_duration, a_callback);
	}

	/// <summary>
	/// The card stops being the player's companion. With a container it is dealt there, otherwise
	/// it stays where it is; the callback runs once that is done.
	/// </summary>
	public static void Unequip(CompanionCard a_card, CardContainer a_toContainer, Action<Card, CardContainer> a_callback)
	{
		if (Player.Instance.CompanionCard == a_card)
		{
			Player.Instance.CompanionCard = null;
		}

		if (a_toContainer != null)
		{
			Card.Deal(a_card, a_toContainer, a_callback);
		}
		else if (a_callback != null)
		{
			a_callback(a_card, a_card.Container);
		}
	}
}
