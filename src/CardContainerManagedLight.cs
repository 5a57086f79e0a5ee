/*
 * Ties the light to its card container's contents: it cannot show while the container is empty.
 * Cards arriving while the light is on replay the pending look, and emptying the container fades
 * it to defaults over 0.3 seconds.
 */
using UnityEngine;

public class CardContainerManagedLight : ManagedLight
{
	[SerializeField] protected CardContainer m_cardContainer;

	public override bool CanShow { get { return m_cardContainer.Cards.Count > 0; } }

	protected override void Awake()
	{
		m_cardContainer.CardArrivedEvent		+= HandleOnCardArrivedEvent;
		m_cardContainer.CardRemovedEvent		+= HandleOnCardRemovedEvent;
		m_cardContainer.OnDisableCardsEvent		+= HandleOnDisableCardsEvent;
		
		base.Awake();
	}
	
	protected virtual void HandleOnCardArrivedEvent( Card a_card )
	{
		if( IsOn && m_cardContainer.Cards.Count > 0 )
		{
			ApplyPending();
		}
	}
	
	protected virtual void HandleOnCardRemovedEvent( Card a_card )
	{
		if( m_cardContainer.Cards.Count == 0 )
		{
			ApplyDefaults( 0.3f );
		}
	}
	
	private void HandleOnDisableCardsEvent( bool a_tf )
	{
		if( a_tf )
		{
			// Disabling counts as a removal and re-enabling as an arrival; null is passed because
			// both handlers read only the container's count.
			HandleOnCardRemovedEvent( null );
		}
		else
		{
			HandleOnCardArrivedEvent( null );
		}
	}
}
