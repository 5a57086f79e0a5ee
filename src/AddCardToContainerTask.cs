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
			string text = "Card";
			if (OverrideAgent != null)
			{
				text = OverrideAgent.ToString();
			}
			string text2 = "<b>?</b>";
			if (m_useDefault != null && m_useDefault.value)
			{
				text2 = "Default Container";
			}
			else if (m_container != null)
			{
				text2 = m_container.ToString();
			}
			return string.Format("Add {0} to {1}", text, text2);
		}
	}

	protected override CardContainer TargetContainer
	{
		get
		{
			// The default container depends on the card's type, so base.Card must resolve here.
			if (m_useDefault.value)
			{
				return DeckManager.Instance.GetDefaultContainer(base.Card.CardType);
			}
			return m_container;
		}
	}

	protected override void SendCard(Card a_card)
	{
		// Discard containers get a discard and anything else a deal; the task stays running until
		// the callback ends it.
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
