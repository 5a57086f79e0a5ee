using UnityEngine;

/// <summary>
/// The player's companion card on the card table. The hand shows its cards in Container; hiding
/// the hand moves them to HiddenContainer, off the table, and showing it brings them back.
/// </summary>
public class CompanionHand : MonoBehaviour
{
	[SerializeField] private CardContainer m_container;
	[SerializeField] private CardContainer m_hiddenContainer;
	[SerializeField] private float m_dealDuration = 0.5f;

	private bool m_showing = true;

	public CardContainer Container { get { return m_container; } }
	public CardContainer HiddenContainer { get { return m_hiddenContainer; } }

	/// <summary>
	/// Sets the hand up again: it is showing, with the cards put away brought back at once, and
	/// the given companion card, if any, dealt into it.
	/// </summary>
	public void Init(CompanionCard a_card = null)
	{
		m_showing = true;
		while (m_hiddenContainer.Cards.Count > 0)
		{
			Card.Deal(m_hiddenContainer.TopCard, m_container, 0.0f);
		}

		if (a_card != null)
		{
			Card.Deal(a_card, m_container, 0.0f);
		}
	}

	public void ShowHand(bool a_silent = false)
	{
		if (m_showing)
		{
			return;
		}

		m_showing = true;
		Move(m_hiddenContainer, m_container, a_silent ? 0.0f : m_dealDuration);
	}

	public void HideHand(bool a_silent = false)
	{
		if (!m_showing)
		{
			return;
		}

		m_showing = false;
		Move(m_container, m_hiddenContainer, a_silent ? 0.0f : m_dealDuration);
	}

	public void SnapShowHand()
	{
		m_showing = true;
		Move(m_hiddenContainer, m_container, 0.0f);
	}

	public void SnapHideHand()
	{
		m_showing = false;
		Move(m_container, m_hiddenContainer, 0.0f);
	}

	private static void Move(CardContainer a_from, CardContainer a_to, float a_duration)
	{
		while (a_from.Cards.Count > 0)
		{
			Card.Deal(a_from.TopCard, a_to, a_duration);
		}
	}
}
