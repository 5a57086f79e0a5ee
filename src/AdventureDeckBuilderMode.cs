using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One step of the adventure deck builder: the cards to pick from (its pool), how many must be
/// picked, the cards picked so far and the choice on offer now. Its title and description are
/// shown while it runs.
/// </summary>
[Serializable]
public class AdventureDeckBuilderMode
{
	/// <summary>
	/// The cards offered at once, and those picked from them.
	/// </summary>
	public class Choice
	{
		public List<Card> Cards = new List<Card>();
		public List<Card> ChosenCards = new List<Card>();
	}

	[SerializeField]
	private StringLink m_title = new StringLink();

	[SerializeField]
	private StringLink m_description = new StringLink();

	/// <summary>
	/// Whether picked cards can be put back.
	/// </summary>
	[SerializeField]
	private bool m_canRemove = true;

	private List<Card> m_cardPool = new List<Card>();
	private List<Card> m_chosenCards = new List<Card>();
	private Choice m_currentChoice;
	private int m_totalRequired;

	/// <summary>
	/// Raised whenever the picked cards or the choice on offer change.
	/// </summary>
	public event Action<AdventureDeckBuilderMode> OnUpdated;

	public StringLink Title { get { return m_title; } }

	public StringLink Description { get { return m_description; } }

	public bool CanRemove { get { return m_canRemove; } }

	/// <summary>
	/// The card prefabs still to be offered.
	/// </summary>
	public List<Card> CardPool { get { return m_cardPool; } }

	public List<Card> ChosenCards { get { return m_chosenCards; } }

	public Choice CurrentChoice
	{
		get { return m_currentChoice; }
		set
		{
			m_currentChoice = value;
			Updated();
		}
	}

	public int TotalRequired
	{
		get { return m_totalRequired; }
	}

	/// <summary>
	/// Starts the step afresh with a_pool to pick a_totalRequired cards from.
	/// </summary>
	public void Begin(IEnumerable<Card> a_pool, int a_totalRequired)
	{
		m_cardPool = new List<Card>();
		foreach (Card card in a_pool)
		{
			if (card != null)
			{
				m_cardPool.Add(card);
			}
		}
		m_chosenCards.Clear();
		m_currentChoice = null;
		m_totalRequired = a_totalRequired;
		Updated();
	}

	public void Updated()
	{
		if (OnUpdated != null)
		{
			OnUpdated(this);
		}
	}
}
