/*
 * Shows a set of widgets as a "new" marker while the card's new counter is positive and the
 * current profile has not seen the card. It re-evaluates on the card's push-new, pop-new and seen
 * events, and hides the widgets when the card is freed.
 */
using UnityEngine;

public class NewCardTemplateComponent : CardTemplateComponent
{
	public override void SetCard(Card a_card)
	{
		a_card.OnPushNew += this.RefreshState;
		a_card.OnPopNew += this.RefreshState;
		a_card.OnSeen += this.OnSee;
		this.RefreshState(a_card);
	}

	protected override void OnFree(Card a_card)
	{
		a_card.OnPushNew -= this.RefreshState;
		a_card.OnPopNew -= this.RefreshState;
		a_card.OnSeen -= this.OnSee;
		this.SetState(false);
	}

	private void OnSee(Card a_card)
	{
		this.RefreshState(a_card);
	}

	private void RefreshState(Card a_card)
	{
		this.SetState(a_card.NewCounter > 0 && !Card.IsSeen(a_card, ProfileManager.Instance.Profile));
	}

	private void SetState(bool a_show)
	{
		for (int i = 0; i < this.m_widgets.Length; i++)
		{
			this.m_widgets[i].enabled = a_show;
		}
	}

	[SerializeField]
	private UIWidget[] m_widgets;
}
