/*
 * Keeps only the last card in the container's list visible, redoing that pass after each arrival
 * or removal.
 */
using UnityEngine;

[RequireComponent( typeof( CardContainer ) )]
public class CardContainerShowTopOnly: MonoBehaviour
{
	CardContainer m_container;

	void Awake()
	{
		m_container = GetComponent<CardContainer>();
		m_container.CardArrivedEvent += OnCardArrived;
		m_container.CardRemovedEvent += OnCardRemoved;
	}

	void OnCardArrived( Card a_card )
	{		
		UpdateVisibility();
	}

	void OnCardRemoved( Card a_card )
	{
		// Shown first, since the removed card may have been hidden while it sat below the top.
		a_card.Show();
		UpdateVisibility();
	}

	void UpdateVisibility()
	{
		for( int i = 0; i < m_container.Cards.Count; ++i )
		{
			var card = m_container.Cards[i];

			if( i == m_container.Cards.Count - 1 )
			{
				card.Show();
			}
			else
			{
				card.Hide();
			}
		}
	}
}
