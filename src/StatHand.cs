using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's stat cards on the card table, one card for each stat card prefab, kept in the
/// prefabs' order. While the hand is shown, the cards whose stat is active are fanned out in
/// Container; the others, and every card while the hand is hidden, wait in HiddenContainer. A card
/// that has left both containers (the health card while it flies into combat) is left alone until
/// it is put back into one of them.
/// </summary>
public class StatHand : MonoBehaviour
{
	[SerializeField]
	private CardContainer m_container;

	[SerializeField]
	private CardContainer m_hiddenContainer;

	[SerializeField]
	private GameObject m_fameNotification;

	[SerializeField]
	private StatCard[] m_statCardPrefabs;

	private List<StatCard> m_statCards = new List<StatCard>();

	private bool m_isShown;

	public CardContainer Container
	{
		get { return m_container; }
	}

	public CardContainer HiddenContainer
	{
		get { return m_hiddenContainer; }
	}

	public GameObject FameNotification
	{
		get { return m_fameNotification; }
	}

	/// <summary>
	/// Null until Init has made the hand, or when no prefab is a health stat card.
	/// </summary>
	public Card HealthCard
	{
		get
		{
			for ( int i = 0; i < m_statCards.Count; i++ )
			{
				if ( m_statCards[i] is HealthStatCard )
				{
					return m_statCards[i];
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Makes the hand for a new dungeon. A stat card of a prefab that is still in one of the
	/// hand's containers is kept; any other is created in HiddenContainer and starts following its
	/// stat. The hand is then arranged as it is currently shown or hidden.
	/// </summary>
	public void Init()
	{
		List<StatCard> heldCards = new List<StatCard>();
		AddStatCards( m_container, heldCards );
		AddStatCards( m_hiddenContainer, heldCards );

		m_statCards.Clear();
		for ( int i = 0; i < m_statCardPrefabs.Length; i++ )
		{
			StatCard prefab = m_statCardPrefabs[i];
			StatCard card = heldCards.Find( ( c ) => c.CardData.Id == prefab.CardData.Id );
			if ( card == null )
			{
				card = (StatCard)Card.Create( prefab, m_hiddenContainer, true );
				// InitStat subscribes the card to its stat, so it runs once for each card made.
				card.InitStat();
			}
			m_statCards.Add( card );
		}

		RefreshStatHand();
	}

	/// <summary>
	/// A card whose stat has become active or inactive since the hand was last arranged moves in
	/// or out of the fan.
	/// </summary>
	public void RefreshStatHand()
	{
		Arrange( Card.DefaultDealDuration, false );
	}

	/// <summary>
	/// Fans out the cards of active stats. A silent move plays no container effects.
	/// </summary>
	public void ShowHand( bool a_silent = false )
	{
		m_isShown = true;
		Arrange( Card.DefaultDealDuration, a_silent );
	}

	public void HideHand( bool a_silent )
	{
		m_isShown = false;
		Arrange( Card.DefaultDealDuration, a_silent );
	}

	/// <summary>
	/// As ShowHand, at once and without container effects.
	/// </summary>
	public void SnapShowHand()
	{
		m_isShown = true;
		Arrange( 0f, true );
	}

	public void SnapHideHand()
	{
		m_isShown = false;
		Arrange( 0f, true );
	}

	private static void AddStatCards( CardContainer a_container, List<StatCard> a_cards )
	{
		foreach ( Card card in a_container.Cards )
		{
			StatCard statCard = card as StatCard;
			if ( statCard != null )
			{
				a_cards.Add( statCard );
			}
		}
	}

	/// <summary>
	/// Deals each card of the hand to the container it belongs in, at the place its order in the
	/// hand gives it there. A card already in that container stays where it is.
	/// </summary>
	private void Arrange( float a_duration, bool a_silent )
	{
		int shownIndex = 0;
		int hiddenIndex = 0;
		for ( int i = 0; i < m_statCards.Count; i++ )
		{
			StatCard card = m_statCards[i];
			if ( card.Container != m_container && card.Container != m_hiddenContainer )
			{
				continue;
			}

			bool fanned = m_isShown && card.IsStatActive;
			Card.DealData dealData = new Card.DealData
			{
				Card = card,
				ToContainer = fanned ? m_container : m_hiddenContainer,
				Index = fanned ? shownIndex++ : hiddenIndex++,
				Duration = a_duration,
				// An empty effect name plays nothing; null lets the containers play their own.
				ContainerArriveEffect = a_silent ? string.Empty : null,
				ContainerLeaveEffect = a_silent ? string.Empty : null,
			};
			Card.Deal( dealData );
		}
	}
}
