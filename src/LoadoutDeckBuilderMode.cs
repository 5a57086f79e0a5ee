using System;
using System.Collections.Generic;
using UnityEngine;

public class LoadoutDeckBuilderMode : BrowserDeckBuilderMode<Card>
{
	public LoadoutDeckBuilderMode() { }

	public override PlayerCardSet CardSet
	{
		get
		{
			return Player.Instance.LoadoutCardSet;
		}
	}

	public override List<Fentera.Data.CardData> Source
	{
		get
		{
			return PlayerDeckDataOwner.PlayerDeckData.LoadoutCardData;
		}
	}

	public override int CardLimit
	{
		get
		{
			return Challenge.Instance.Dungeon.LoadoutCardCount;
		}
	}

	public override IEnumerable<Dungeon.CardRarityRule> RarityRules
	{
		get
		{
			return Challenge.Instance.Dungeon.GetRarityRules( Dungeon.DeckType.Loadout );
		}
	}

	/// <summary>
	/// Override the behaviour that builds the stockpile of Cards in the loadout.
	/// </summary>
	public override IEnumerable<Card> StockpileCards
	{
		get
		{
			// The sequence is lazy, so Count is read again on each step, and the cards are checked
			// only as they are enumerated.
			for( int i = 0; i < CardPoolSourceCards.Count; i++ )
			{
				EquipmentCard equipmentCard = CardPoolSourceCards[i] as EquipmentCard;

				// Only equipment cards can be loadouts, so lets check for those first.
				// If this is an equipment card, then lets check if they are allowed to be in this dungeon.
				if( equipmentCard != null && PlayerDeckUtils.CheckRequirements( equipmentCard, PlayerDeckDataOwner, Source, RarityRules ) == null )
				{
					yield return equipmentCard;
				}
			}
		}
	}

	protected override void OnUserModifiedCardSet()
	{
		// Manual loadout edits turn auto loadout off.
		Challenge.Instance.PlayerDeckData.AutoLoadout = false;
	}

	protected override int OnCompareCards( Card a_cardA, Card a_cardB )
	{
		// The base ordering wins. Card type and then equipment type only break ties.
		int order = base.OnCompareCards( a_cardA, a_cardB );
		if( order != 0 ) { return order; }

		order = CompareCardType( a_cardA, a_cardB );
		if( order != 0 ) { return order; }

		// Lower equipment type is better.
		EquipmentCard a_equipmentCardA = a_cardA as EquipmentCard;
		// Getting here with A as equipment means CompareCardType tied, so B is equipment too and
		// its cast is not null.
		if( a_equipmentCardA != null )
		{
			int equipmentTypeOrder = EquipmentCard.CompareEquipmentType( a_equipmentCardA, a_cardB as EquipmentCard );
			if( equipmentTypeOrder != 0 ) return equipmentTypeOrder;
		}
		
		return 0;
	}

	private int CompareCardType( Card a_cardA, Card a_cardB )
	{
		// Fortunes first. Equipment second. Modifiers third.
		int cardTypeOrderA = GetCardTypeOrder( a_cardA.GetType() );
		int cardTypeOrderB = GetCardTypeOrder( a_cardB.GetType() );
		return cardTypeOrderA.CompareTo( cardTypeOrderB );
	}

	private int GetCardTypeOrder( Type a_type )
	{
		if( typeof( FortuneCard ).IsAssignableFrom( a_type ) )
		{
			return 0;
		}

		if( typeof( EquipmentCard ).IsAssignableFrom( a_type ) )
		{
			return 1;
		}

		if( typeof( ModifierCard ).IsAssignableFrom( a_type ) )
		{
			return 2;
		}

		// Any other card type sorts after modifiers, and all such types tie with each other.
		return int.MaxValue;
	}
} // class
