using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A layout that shows at most Limit cards; the cards past the limit are hidden (their count is
/// shown by the layout model instead).
/// </summary>
public class LimitCardContainerLayout : CardContainerLayout
{
	[SerializeField]
	private int m_limit = 8;

	public int Limit
	{
		get
		{
			return m_limit;
		}
	}

	public override bool GetVisibility(CardContainer a_container, Card a_card, List<Card> a_cards, int a_index)
	{
		return a_index < m_limit && base.GetVisibility(a_container, a_card, a_cards, a_index);
	}
}
