using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Says where each card of a container goes, in the container's space: card i is placed at
/// Origin + Spacing * i (centred on the origin when Centred is set), turned by CardRotation (and
/// FlipRotation when the card is face down) and scaled by CardScale. A deck steps its cards up a little each; a row spreads them sideways.
/// Subclasses lay cards out in other shapes by overriding the Get methods.
/// </summary>
public class CardContainerLayout : MonoBehaviour
{
	[SerializeField]
	private Vector3 m_origin = Vector3.zero;

	[SerializeField]
	private Vector3 m_spacing = new Vector3(0f, 0.002f, 0f);

	[SerializeField]
	private bool m_centred;

	[SerializeField]
	private Vector3 m_cardRotation = Vector3.zero;

	[SerializeField]
	private Vector3 m_cardScale = Vector3.one;

	/// <summary>
	/// The turn that lays a card face down (Card.Flipped).
	/// </summary>
	[SerializeField]
	private Vector3 m_flipRotation = new Vector3(0f, 0f, 180f);

	/// <summary>
	/// How many cards from the top are shown; 0 shows every card.
	/// </summary>
	[SerializeField]
	private int m_visibleCount;

	[SerializeField]
	private CardContainerLayoutModel m_layoutModel;

	/// <summary>
	/// The model that stands for cards the layout does not hold as real cards.
	/// </summary>
	public CardContainerLayoutModel LayoutModel
	{
		get
		{
			return m_layoutModel;
		}
	}

	public virtual Vector3 GetCardPosition(Card a_card, List<Card> a_cards, int a_index)
	{
		float step = a_index;
		if (m_centred)
		{
			step -= (a_cards.Count - 1) * 0.5f;
		}
		return m_origin + m_spacing * step;
	}

	public virtual Quaternion GetCardRotation(Card a_card, List<Card> a_cards, int a_index)
	{
		Quaternion rotation = Quaternion.Euler(m_cardRotation);
		if (a_card != null && a_card.Flipped)
		{
			rotation *= Quaternion.Euler(m_flipRotation);
		}
		return rotation;
	}

	public virtual Vector3 GetCardScale(Card a_card, List<Card> a_cards)
	{
		return m_cardScale;
	}

	/// <summary>
	/// Whether the card at a_index is shown: with a visible count only the top cards are.
	/// </summary>
	public virtual bool GetVisibility(CardContainer a_container, Card a_card, List<Card> a_cards, int a_index)
	{
		if (m_visibleCount <= 0)
		{
			return true;
		}
		return a_index >= a_cards.Count - m_visibleCount;
	}
}
