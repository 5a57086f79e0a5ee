using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Deals a list of cards one after another, Interval apart, each to its container (GetContainer,
/// else ToContainer). CardManager updates it every frame. The cards due at once are dealt when
/// the batch is made, so a batch with no interval has moved every card before Card.Deal returns.
/// QueueCallback runs when every card has been dealt, Callback when every card has arrived, and
/// then the batch is Done.
/// </summary>
public class CardBatchDeal
{
	public delegate CardContainer GetContainerDelegate(Card a_card);

	public enum Direction
	{
		FrontToBack,
		BackToFront
	}

	public class Data
	{
		public List<Card> Cards = new List<Card>();

		public CardContainer ToContainer;

		/// <summary>
		/// Picks each card's container; when null every card goes to ToContainer.
		/// </summary>
		public GetContainerDelegate GetContainer;

		/// <summary>
		/// Runs before each card is dealt; the card is dealt when it calls back.
		/// </summary>
		public System.Action<Card, CardContainer, System.Action<Card>> PreDealAction;

		/// <summary>
		/// Runs as each card is dealt.
		/// </summary>
		public System.Action<Card> OnDealAction;

		public System.Action<Data> QueueCallback;

		public System.Action<Data> Callback;

		/// <summary>
		/// Flight time of each card.
		/// </summary>
		public float Duration = Card.DefaultDealDuration;

		/// <summary>
		/// Time between one card's deal and the next.
		/// </summary>
		public float Interval = 0.1f;

		/// <summary>
		/// When not negative, the interval (and if need be the duration) is shortened so that the
		/// last card arrives within this time.
		/// </summary>
		public float MaxTotalDuration = -1f;

		/// <summary>
		/// The interval is multiplied by this after each card, so a value below 1 speeds the deal up.
		/// </summary>
		public float AccelerationRate = 1f;

		public Direction Direction = Direction.FrontToBack;

		public bool Arrange = true;

		/// <summary>
		/// A skipped transition deals every card at once with no flight time.
		/// </summary>
		public ITransition Transition;
	}

	private Data m_data;

	private List<Card> m_order;

	private int m_nextIndex;

	private float m_time;

	private float m_nextDealTime;

	private float m_interval;

	private float m_duration;

	private int m_dealtCount;

	private int m_arrivedCount;

	private bool m_queueCalled;

	private bool m_done;

	public bool Done
	{
		get
		{
			return m_done;
		}
	}

	public CardBatchDeal(Data a_data)
	{
		m_data = a_data;
		m_order = new List<Card>(a_data.Cards);
		if (a_data.Direction == Direction.BackToFront)
		{
			m_order.Reverse();
		}
		m_interval = a_data.Interval;
		m_duration = a_data.Duration;
		if (a_data.MaxTotalDuration >= 0f)
		{
			m_duration = Mathf.Min(m_duration, a_data.MaxTotalDuration);
			if (m_order.Count > 1 && m_interval * (m_order.Count - 1) + m_duration > a_data.MaxTotalDuration)
			{
				m_interval = Mathf.Max(0f, (a_data.MaxTotalDuration - m_duration) / (m_order.Count - 1));
			}
		}
		if (a_data.Transition != null && a_data.Transition.Skip)
		{
			m_interval = 0f;
			m_duration = 0f;
		}
		DealDueCards();
	}

	public void Update()
	{
		if (m_done)
		{
			return;
		}
		m_time += Time.deltaTime;
		DealDueCards();
		if (m_dealtCount == m_order.Count && !m_queueCalled)
		{
			m_queueCalled = true;
			if (m_data.QueueCallback != null)
			{
				m_data.QueueCallback(m_data);
			}
		}
		if (m_queueCalled && m_arrivedCount == m_order.Count)
		{
			m_done = true;
			if (m_data.Callback != null)
			{
				m_data.Callback(m_data);
			}
		}
	}

	private void DealDueCards()
	{
		while (m_nextIndex < m_order.Count && m_time >= m_nextDealTime)
		{
			Card card = m_order[m_nextIndex];
			m_nextIndex++;
			m_nextDealTime += m_interval;
			m_interval *= m_data.AccelerationRate;
			if (card == null)
			{
				m_dealtCount++;
				m_arrivedCount++;
				continue;
			}
			CardContainer container = m_data.GetContainer != null ? m_data.GetContainer(card) : m_data.ToContainer;
			if (m_data.PreDealAction != null)
			{
				m_data.PreDealAction(card, container, delegate(Card c)
				{
					DealCard(c, container);
				});
			}
			else
			{
				DealCard(card, container);
			}
		}
	}

	private void DealCard(Card a_card, CardContainer a_container)
	{
		m_dealtCount++;
		if (m_data.OnDealAction != null)
		{
			m_data.OnDealAction(a_card);
		}
		Card.Deal(new Card.DealData
		{
			Card = a_card,
			ToContainer = a_container,
			Duration = m_duration,
			Arrange = m_data.Arrange,
			Transition = m_data.Transition,
			Callback = delegate(Card c, CardContainer cc)
			{
				m_arrivedCount++;
			}
		});
	}
}
