/*
 * Keeps the list of equipped trial cards along with a separate reference to the adventure card
 * among them. Static helpers equip, unequip and test membership against a Data instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class Trials
{
	[System.Serializable]
	public class Data
	{
		public AdventureCard AdventureCard;
		public List<TrialCard> TrialCards = new List<TrialCard>(6);

		public IEnumerable<TrialCard> OptionalTrialCards
		{
			get
			{
				for ( int i = 0; i < TrialCards.Count; ++i )
				{
					TrialCard card = TrialCards[i];
					// The exact type match excludes every subclass of TrialCard, including
					// AdventureCard.
					if ( card.GetType() == typeof( TrialCard ) ) // only return optional trials (e.g. not adventure cards)
					{
						yield return card;
					}
				}
			}
		}
	}

	public static void Equip( Data a_data, TrialCard a_card )
	{
		Debug.Log( "Equipping " + a_card.name, a_card );

		AdventureCard adventureCard = a_card as AdventureCard;
		if ( adventureCard != null )
		{
			// Equipping a second adventure card replaces this reference, but the earlier card
			// stays in TrialCards.
			a_data.AdventureCard = adventureCard;
		}

		// The list allows duplicates, so equipping the same card twice adds it twice, and Unequip
		// removes only one copy.
		a_data.TrialCards.Add( a_card );
		Analytics.CacheTrialOutcomes( a_card );
	}

	public static void Unequip( Data a_data, TrialCard a_card )
	{
		Debug.Log( "Unequipping " + a_card.name, a_card );

		if ( a_data.AdventureCard == a_card )
		{
			a_data.AdventureCard = null;
		}

		a_data.TrialCards.Remove( a_card );
	}

	public static bool Contains( Data a_data, TrialCard a_card )
	{
		return a_data.TrialCards.Contains( a_card );
	}
}
