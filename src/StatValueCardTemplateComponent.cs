/*
 * Keeps a label showing a stat card's value and pulses its scale when a change is shown. SetCard
 * writes the current value, then subscribes to both stat events, and OnFree removes those
 * subscriptions.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatValueCardTemplateComponent : CardTemplateComponent
{
	private static readonly GoTweenConfig s_statChangeTween = new GoTweenConfig().scale(2f).setEaseType(GoEaseType.Punch);
	
	[SerializeField] private UILabel m_label;
	
	private GoTween m_pulseTween;
	private Vector3 m_startingScale;

	#region Overrides

	public override IEnumerable<UILabel> WearLabels { get { yield return m_label; } }
	
	#endregion

	private void Awake()
	{
		m_startingScale = m_label.transform.localScale;
	}
	
	public override void SetCard(Card a_card)
	{
		StatCard statCard = a_card as StatCard;
		if (statCard == null)
		{
			return;
		}

		OnStatChanged(statCard);
		statCard.OnStatUpdated += OnStatChanged;
		statCard.OnStatChangeShown += OnStatChangeShown;
	}

	protected override void OnFree(Card a_card)
	{
		StatCard statCard = a_card as StatCard;
		if (statCard == null)
		{
			return;
		}

		statCard.OnStatUpdated -= OnStatChanged;
		statCard.OnStatChangeShown -= OnStatChangeShown;
	}

	private void OnStatChanged(StatCard a_statCard)
	{
		m_label.text = a_statCard.GetStatValueString();
	}

	private void OnStatChangeShown(StatCard a_starCard)
	{
		if (m_pulseTween != null)
		{
			// The running pulse is destroyed and the scale saved in Awake is restored before a new
			// pulse starts, so overlapping pulses don't leave the label enlarged.
			m_pulseTween.destroy();
			
			// Reset scale to default
			m_label.transform.localScale = m_startingScale;
		}

		m_pulseTween = Go.to(m_label.transform, 2f, s_statChangeTween);
	}
}
