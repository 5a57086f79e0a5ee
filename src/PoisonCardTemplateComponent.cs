/*
 * Shows the player's poison on health stat cards. SetCard subscribes to the poison, poison counter
 * and poison events and draws once; each event redraws the stack count and the steps left. OnFree
 * unsubscribes and hides everything. Other card types only get the sprite and label hidden.
 */
using System;
using UnityEngine;

public class PoisonCardTemplateComponent : CardTemplateComponent
{
	public override void SetCard(Card a_card)
	{
		HealthStatCard healthStatCard = a_card as HealthStatCard;
		if (healthStatCard != null)
		{
			PlayerPoisonStat poison = Player.Instance.Poison;
			// Each SetCard adds the handlers again, so SetCard and OnFree are expected to be
			// called in pairs.
			poison.OnUpdated = (Stat<int>.DiffHandler)Delegate.Combine(poison.OnUpdated, new Stat<int>.DiffHandler(this.OnPoisonUpdated));
			PlayerPoisonCounterStat poisonCounter = Player.Instance.PoisonCounter;
			poisonCounter.OnUpdated = (Stat<int>.DiffHandler)Delegate.Combine(poisonCounter.OnUpdated, new Stat<int>.DiffHandler(this.OnPoisonUpdated));
			Player.Instance.OnPoison += this.OnPoison;
			// The handler ignores its arguments, so this call simply draws the current state right
			// away.
			this.OnPoisonUpdated(null, 0);
		}
		else
		{
			this.m_sprite.enabled = false;
			this.m_label.enabled = false;
		}
	}

	protected override void OnFree(Card a_card)
	{
		HealthStatCard healthStatCard = a_card as HealthStatCard;
		// Player.Instance may already be gone at free time, in which case only the widgets are
		// hidden.
		if (healthStatCard != null && Player.Instance != null)
		{
			PlayerPoisonStat poison = Player.Instance.Poison;
			poison.OnUpdated = (Stat<int>.DiffHandler)Delegate.Remove(poison.OnUpdated, new Stat<int>.DiffHandler(this.OnPoisonUpdated));
			PlayerPoisonCounterStat poisonCounter = Player.Instance.PoisonCounter;
			poisonCounter.OnUpdated = (Stat<int>.DiffHandler)Delegate.Remove(poisonCounter.OnUpdated, new Stat<int>.DiffHandler(this.OnPoisonUpdated));
			Player.Instance.OnPoison -= this.OnPoison;
		}
		this.m_sprite.enabled = false;
		this.m_label.enabled = false;
		this.m_counterLabel.enabled = false;
	}

	private void OnPoison()
	{
		this.OnPoisonUpdated(null, 0);
	}

	private void OnPoisonUpdated(StatModification a_mod, int a_diff)
	{
		string poisonText = string.Empty;
		string counterText = string.Empty;
		if (Player.Instance != null)
		{
			int poisonValue = Player.Instance.Poison.Get();
			int poisonStepsPerStack_Value = Player.Instance.PoisonStepsPerStack_Value;
			int counterValue = Player.Instance.PoisonCounter.Get();
			// With no poison, both texts stay empty, which hides the sprite and both labels.
			if (poisonValue > 0)
			{
				poisonText = poisonValue.ToString();
				// Steps left never goes below 1. Example: with 5 steps per stack and a counter of
				// 3 it shows 2, and a counter of 5 or more still shows 1.
				int stepsLeft = Mathf.Max(1, poisonStepsPerStack_Value - counterValue);
				counterText = stepsLeft.ToString();
			}
		}
		bool showPoison = !string.IsNullOrEmpty(poisonText);
		bool showCounter = !string.IsNullOrEmpty(counterText);
		bool enabled = showPoison || showCounter;
		this.m_sprite.enabled = enabled;
		this.m_label.enabled = showPoison;
		this.m_label.text = poisonText;
		this.m_counterLabel.enabled = showCounter;
		this.m_counterLabel.text = counterText;
	}

	[SerializeField]
	private UILabel m_label;

	[SerializeField]
	private UILabel m_counterLabel;

	[SerializeField]
	private UISprite m_sprite;
}
