using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pile model on a layout that stands for cards not held as real cards (the cards beyond a
/// layout's limit). It sits where the card after the real ones would go, one card thickness per
/// fake card high, and is hidden when there are none.
/// </summary>
public class CardContainerLayoutModel : MonoBehaviour
{
	[SerializeField]
	private Transform m_pile;

	private int m_fakeCardCount;

	public int FakeCardCount
	{
		get
		{
			return m_fakeCardCount;
		}
	}

	/// <summary>
	/// a_cards are the real cards of the layout; the pile is placed after them.
	/// </summary>
	public void SetFakeCardCount(int a_count, List<Card> a_cards)
	{
		m_fakeCardCount = a_count;
		if (m_pile != null)
		{
			m_pile.gameObject.SetActive(a_count > 0);
			CardContainerLayout layout = GetComponentInParent<CardContainerLayout>();
			if (layout != null)
			{
				m_pile.localPosition = layout.GetCardPosition(null, a_cards, a_cards.Count);
			}
			Vector3 scale = m_pile.localScale;
			scale.y = Mathf.Max(1, a_count);
			m_pile.localScale = scale;
		}
	}
}
