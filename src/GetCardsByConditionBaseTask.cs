/*
 * Narrows GetCardsTask's card filter to cards of one CardType that are not marked Default and that
 * pass an optional extra condition evaluated with the candidate card as agent. The extra condition
 * is also exposed as a subtask, and keywords are gathered from both the inherited condition list
 * and the extra condition. Subclasses supply CardType.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;
using UnityEngine;

public abstract class GetCardsByConditionBaseTask : GetCardsTask, IKeywordOwner
{
	[SerializeField]
	[HideInInspector]
	public BBParameter<bool> m_includeFallback = new BBParameter<bool>(value: true);

	[SerializeField]
	[HideInInspector]
	public ConditionTask m_condition;

	private bool m_reentrant;

	/// <summary>
	/// Fallback applies only when both this parameter and the base class allow it.
	/// </summary>
	protected override bool IncludeFallback => m_includeFallback.value && base.IncludeFallback;

	protected override string info
	{
		get
		{
			string text = base.info;
			text = text + "\n<b>" + CardType.ToString() + " Card</b>";
			if (m_condition != null)
			{
				text = text + "\n" + m_condition.summaryInfo;
			}
			return text;
		}
	}

	public override IEnumerable<Task> Tasks
	{
		get
		{
			foreach (Task task in base.Tasks)
			{
				yield return task;
			}
			if (m_condition != null)
			{
				yield return m_condition;
			}
		}
	}

	public IEnumerable<Keyword> Keywords
	{
		get
		{
			// Inherited conditions come first; a non-keyword-owner condition contributes nothing.
			foreach (ConditionTask conditionTask in m_conditions.conditions)
			{
				if (conditionTask is IKeywordOwner keywordOwner)
				{
					foreach (Keyword keyword in keywordOwner.Keywords)
					{
						yield return keyword;
					}
				}
			}
			IKeywordOwner extraKeywordOwner = m_condition as IKeywordOwner;
			if (extraKeywordOwner == null)
			{
				yield break;
			}
			foreach (Keyword extraKeyword in extraKeywordOwner.Keywords)
			{
				yield return extraKeyword;
			}
		}
	}

	protected override bool CheckConditions(Card a_card, List<Card> a_usedCards)
	{
		if (!base.CheckConditions(a_card, a_usedCards))
		{
			return false;
		}
		if (a_card.CardType != CardType)
		{
			return false;
		}
		if (a_card.CardData.Default)
		{
			return false;
		}
		// Evaluated against the candidate card as agent, using this task's blackboard; a missing
		// condition accepts every card that passed the earlier checks.
		if (m_condition != null && !m_condition.CheckCondition(Agent.Make(a_card), blackboard, nestedBlackboards))
		{
			return false;
		}
		return true;
	}
}
