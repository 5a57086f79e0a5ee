using System.Collections;
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

/// <summary>
/// Causes the current card that owns token tasks to win a token. The card must be either a
/// companion, equipment and if in the latter case only if they're actually equipped by the player.
/// </summary>
[Category("Tokens")]
[Name("Win Equipped Token")]
public class WinEquipmentTokenTask : ActionTaskCard
{
	#region PROPERTIES
	[SerializeField, HideInInspector]
	public bool m_allowReserved = false;
	#endregion

	#region OVERRIDES
	#region NODECANVAS IMPLEMENTATION

	/// <summary>
	/// See <see cref="ParadoxNotion.Design.IInspectable.info"/>
	/// </summary>
	protected override string info
	{
		get
		{
			string baseString = base.info;

			if (m_allowReserved)
			{
				baseString += "\n<b>Allow Reserved</b>";
			}

			return baseString;
		}
	}

	/// <summary>
	/// See <see cref="NodeCanvas.Framework.ActionTask.OnExecute"/>
	/// </summary>
	protected override void OnExecute()
	{
		base.OnExecute();
	
		Card card = this.Card;
		if (card == null)
		{
			EndAction();
			return;
		}

		// Perform the actual winning
		StartCoroutine(WinTokenBet(card));
	}

	/// <summary>
	/// Only equipment or companion cards can win here; any other card type ends the action without
	/// a token.
	/// </summary>
	private IEnumerator WinTokenBet(Card a_Card)
	{
		// Check if the card is equipped first
		if ((a_Card is EquipmentCard) || (a_Card is CompanionCard))
		{
			bool canTriggerPerk = false;
			Card equippedCard = GetEquippedCard(a_Card);
			// A match needs a token owner before CanGiveTokens is asked; without one,
			// canTriggerPerk stays false.
			if (equippedCard != null && equippedCard.TokenOwner != null)
			{
				canTriggerPerk = TokenOwner.CanGiveTokens(equippedCard.TokenOwner, ProfileManager.Instance.Profile);
			}

			// Try reserved slot chance
			if (m_allowReserved && !canTriggerPerk)
			{
				// equippedCard is overwritten here, so if no reserve match is found nothing is
				// won.
				equippedCard = GetReservedCard(a_Card);
				if (equippedCard != null && equippedCard.TokenOwner != null)
				{
					canTriggerPerk = TokenOwner.CanGiveTokens(equippedCard.TokenOwner, ProfileManager.Instance.Profile);
				}
			}

			// Perform the actual win
			if (canTriggerPerk)
			{
				// The token win runs to completion before EndAction, so the tree does not move on
				// early.
				yield return StartCoroutine(TokenManager.Instance.WinEquippedToken(equippedCard));
			}
		}

		EndAction();
	}

	/// <summary>
	/// Returns the card that is equipped from the player's inventory, if any.
	/// </summary>
	private Card GetEquippedCard(Card a_card)
	{
		string cardId = a_card.CardData.Id;
		// Matching is by card data id, so the first equipped card with that id is returned, not
		// necessarily this instance.
		if (a_card is EquipmentCard)
		{
			foreach (EquipmentCard equippedCard in Player.Instance.InventoryData.EquippedCards)
			{
				if (equippedCard.CardData.Id == cardId)
				{
					return equippedCard;
				}
			}
		}
		else if (a_card is CompanionCard)
		{
			CompanionCard companion = Player.Instance.CompanionCard;
			if (companion != null && companion.CardData.Id == cardId)
			{
				return companion;
			}
		}

		// No equipped card was found, return null
		return null;
	}

	private Card GetReservedCard(Card a_card)
	{
		string cardId = a_card.CardData.Id;
		// Only equipment cards are looked up in the reserve; companions never match here.
		if(a_card is EquipmentCard)
		{
			foreach (EquipmentCard reservedCard in Player.Instance.InventoryData.Reserve)
			{
				if (reservedCard.CardData.Id == cardId)
				{
					return reservedCard;
				}
			}
		}
		
		// No reserved card was found, return null
		return null;
	}

	#endregion // NODECANVAS IMPLEMENTATION
	#endregion // OVERRIDES
}
