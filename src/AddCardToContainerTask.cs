/*
 * Graph action that moves the task's card into a container. The container is either picked
 * directly or looked up by card type as the default for that type. Discard containers go through
 * Card.Discard and all others through Card.Deal, and the action ends only when that move calls
 * back.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Add Card To Container")]
[Category("Card")]
public class AddCardToContainerTask : SendCardTask
{
	[SerializeField]
	[HideInInspector]
	public BBParameter<CardContainer> m_container = new BBParameter<CardContainer>();

	[SerializeField]
	[HideInInspector]
	public BBParameter<bool> m_useDefault = new BBParameter<bool>();

	protected override string info
	{
		get
		{
			string cardName = "Card";
			if (OverrideAgent != null)
			{
				cardName = OverrideAgent.ToString();
			}
			string containerName = "<b>?</b>";
			// The null check lets the label be built even before the parameter exists; with the
			// default flag set, the picked container is ignored.
			if (m_useDefault != null && m_useDefault.value)
			{
				containerName = "Default Container";
			}
			else if (m_container != null)
			{
				containerName = m_container.ToString();
			}
			return string.Format("Add {0} to {1}", cardName, containerName);
		}
	}

	protected override CardContainer TargetContainer
	{
		get
		{
			if (m_useDefault.value)
			{
				// The default depends on the card's type, so this needs a resolved card.
				return DeckManager.Instance.GetDefaultContainer(base.Card.CardType);
			}
			return m_container;
		}
	}

	protected override void SendCard(Card a_card)
	{
		// The container is checked before moving the card because discarding and dealing are
		// separate paths.
		if (DeckManager.Instance.IsDiscardContainer(TargetContainer))
		{
			Card.Discard(base.Card, TargetContainer, delegate
			{
				EndAction();
			});
		}
		else
		{
			Card.Deal(base.Card, TargetContainer, delegate
			{
				EndAction();
			});
		}
	}
}
