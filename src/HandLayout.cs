using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fans the cards like a hand: on an arc of Radius around a point below the layout, AnglePerCard
/// apart (no wider than MaxAngle in all), each card turned to face out of the arc and lying a
/// little above the one before it.
/// </summary>
public class HandLayout : CardContainerLayout
{
	[SerializeField]
	private float m_radius = 1f;

	[SerializeField]
	private float m_anglePerCard = 8f;

	[SerializeField]
	private float m_maxAngle = 60f;

	[SerializeField]
	private float m_depthPerCard = 0.002f;

	public override Vector3 GetCardPosition(Card a_card, List<Card> a_cards, int a_index)
	{
		float angle = GetAngle(a_cards.Count, a_index) * Mathf.Deg2Rad;
		return new Vector3(Mathf.Sin(angle) * m_radius, Mathf.Cos(angle) * m_radius - m_radius, -m_depthPerCard * a_index);
	}

	public override Quaternion GetCardRotation(Card a_card, List<Card> a_cards, int a_index)
	{
		return base.GetCardRotation(a_card, a_cards, a_index) * Quaternion.Euler(0f, 0f, -GetAngle(a_cards.Count, a_index));
	}

	/// <summary>
	/// The angle of card a_index from the middle of the fan, negative to the left.
	/// </summary>
	private float GetAngle(int a_count, int a_index)
	{
		float step = m_anglePerCard;
		if (a_count > 1 && step * (a_count - 1) > m_maxAngle)
		{
			step = m_maxAngle / (a_count - 1);
		}
		return (a_index - (a_count - 1) * 0.5f) * step;
	}
}
