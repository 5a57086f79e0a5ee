/*
 * Pushes the configured music onto the music manager when a card arrives, unless it is already
 * current, and pops it once the container has no cards.
 */
using UnityEngine;

[RequireComponent( typeof( CardContainer ) )]
public class CardContainerMusic: MonoBehaviour
{
	[SerializeField]
	SoundSet m_music;

	CardContainer m_container;

	void Awake()
	{
		m_container = GetComponent<CardContainer>();
		
		m_container.CardArrivedEvent += OnCardArrived;
		m_container.CardRemovedEvent += OnCardRemoved;
	}

	void OnCardArrived( Card a_card )
	{
		var musicMgr = MusicManager.Instance;

		if( musicMgr.CurrentMusic != m_music )
		{
			musicMgr.Push( m_music, false );
		}
	}

	void OnCardRemoved( Card a_card )
	{
		if( m_container.Cards.Count == 0 )
		{
			MusicManager.Instance.Pop( m_music );
		}
	}
}
