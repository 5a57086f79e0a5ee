using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays the cards on an arc around the container, spread evenly over the arc's angle and turned to
/// face out from its centre.
/// </summary>
public class RadialLayout : CardContainerLayout
{
    [SerializeField] private float m_radius = 1f;
    [SerializeField] private float m_arcAngle = 90f;
    [SerializeField] private float m_maxStep = 20f;

    private float GetAngle(List<Card> a_cards, int a_index)
    {
        float step = a_cards.Count > 1 ? Mathf.Min(m_maxStep, m_arcAngle / (a_cards.Count - 1)) : 0f;
        return (a_index - (a_cards.Count - 1) * 0.5f) * step;
    }

    public override Vector3 GetCardPosition(Card a_card, List<Card> a_cards, int a_index)
    {
        float radians = GetAngle(a_cards, a_index) * Mathf.Deg2Rad;
        return new Vector3(Mathf.Sin(radians) * m_radius, 0f, Mathf.Cos(radians) * m_radius - m_radius);
    }

    public override Quaternion GetCardRotation(Card a_card, List<Card> a_cards, int a_index)
    {
        return Quaternion.Euler(0f, GetAngle(a_cards, a_index), 0f) * base.GetCardRotation(a_card, a_cards, a_index);
    }
}
