/*
 * Gathers the keywords of all trial cards the player holds into the target list. Each keyword is
 * added only if the list doesn't already contain it, so this run adds no duplicates and entries
 * already in the list stay.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using UnityEngine;

[Category("Trials"), Name("Get Trial Keywords")]
public class GetTrialKeywordsTask : ActionTask
{
	[SerializeField, HideInInspector]
	public BBParameter<List<CardLink>> m_source = new BBParameter<List<CardLink>>();

	[SerializeField, HideInInspector]
	public BBParameter<List<Keyword>> m_target = new BBParameter<List<Keyword>>();

	protected override string info
	{
		get {
			// The source parameter only changes this editor label. OnExecute always reads the
			// player's trial cards, whatever the source is bound to.
			string sourceName = "<b>Inventory</b>";

			if (!m_source.isNone && !m_source.isNull)
			{
				sourceName = m_source.ToString();
			}

			return string.Format("Get Trial Keywords\nSource: {0}\nTarget: {1}", sourceName, m_target);
		}
	}

	private IEnumerable<TrialCard> TrialCards
	{
		get
		{
			List<TrialCard> trialCards = Player.Instance.TrialsData.TrialCards;
			for (int i = 0; i < trialCards.Count; ++i)
			{
				yield return trialCards[i];
			}
		}
	}
	protected override void OnExecute()
	{
		foreach (TrialCard trialCard in TrialCards)
		{
			// The target list is filled in place, so it must already exist when the task runs.
			AddKeywords(trialCard, m_target.value);
		}
		EndAction();
	}

	private void AddKeywords(TrialCard a_trialCard, List<Keyword> a_keywords)
	{
		foreach(Keyword keyword in a_trialCard.Keywords)
		{
			if (!a_keywords.Contains(keyword))
			{
				a_keywords.Add(keyword);
			}
		}
	}
}
