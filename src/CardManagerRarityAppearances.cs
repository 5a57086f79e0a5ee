/*
 * Finds the appearance link for a card type and rarity by searching the bindings set in the
 * inspector. The first binding of that type that holds a link for the rarity wins. If an earlier
 * binding of the same type lacks that rarity, later ones are still searched, and null means
 * nothing matched.
 */
using System;
using UnityEngine;

public class CardManagerRarityAppearances : MonoBehaviour
{
	#region Constants
	[Serializable]
	public class Binding
	{
		public CardType CardType;
		public Card.RarityAppearanceLink[] RarityAppearanceLinks;
	}
	#endregion

	#region Properties
	[SerializeField] private Binding[] m_bindings;
	#endregion

	#region Public Methods
	public CardAppearanceLink GetAppearanceLink( CardType a_cardType, CardRarity a_rarity )
	{
		for( int c = 0; c < m_bindings.Length; ++c )
		{
			Binding binding = m_bindings[ c ];
			if( binding.CardType == a_cardType )
			{
				for( int i = 0; i < binding.RarityAppearanceLinks.Length; ++i )
				{
					Card.RarityAppearanceLink rarityAppearanceLink = binding.RarityAppearanceLinks[ i ];
					if( rarityAppearanceLink.rarity == a_rarity )
					{
						return rarityAppearanceLink.link;
					}
				}
			}
		}
		return null;
	}
	#endregion
}
