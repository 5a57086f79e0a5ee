using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays the cards of the wheel around a circle of Radius in the container's XY plane: card i at
/// 360 * i / CardCapacity degrees clockwise from the top, turned to point out from the centre.
/// With no capacity set, every card gets a place.
/// </summary>
public class WheelSpinLayout : CardContainerLayout
{
	[SerializeField]
	private float m_radius = 0.5f;

	private int m_cardCapacity;

	public int CardCapacity
	{
		get { return m_cardCapacity; }
		set { m_cardCapacity = value; }
	}

	public override Vector3 GetCardPosition(Card a_card, List<Card> a_cards, int a_index)
	{
		float angle = GetAngle(a_cards.Count, a_index) * Mathf.Deg2Rad;
		return new Vector3(Mathf.Sin(angle) * m_radius, Mathf.Cos(angle) * m_radius, 0f);
	}

	public override Quaternion GetCardRotation(Card a_card, List<Card> a_cards, int a_index)
	{
		return base.GetCardRotation(a_card, a_cards, a_index) * Quaternion.Euler(0f, 0f, -GetAngle(a_cards.Count, a_index));
	}

	float GetAngle(int a_count, int a_index)
	{
		int capacity = m_cardCapacity > 0 ? m_cardCapacity : a_count;
		return capacity > 0 ? 360f * a_index / capacity : 0f;
	}
}
