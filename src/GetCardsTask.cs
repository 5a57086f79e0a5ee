using System.Collections.Generic;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// Draws up to a number of cards of the subclass's card type from the agent's card source into
/// a blackboard list. Each draw takes the first source card that passes the checks (not drawn
/// before, and the condition list), falling back to the challenge's fallback card sets when
/// allowed, and else to the subclass's backup card. Drawing stops at the first draw that finds
/// nothing.
/// </summary>
public abstract class GetCardsTask : ActionTask<GetCardSource>
{
	[SerializeField]
	[HideInInspector]
	public BBParameter<int> m_count = new BBParameter<int>(1);

	[SerializeField]
	[HideInInspector]
	public BBParameter<List<CardLink>> m_target = new BBParameter<List<CardLink>>();

	[SerializeField]
	[HideInInspector]
	public ConditionList m_conditions = new ConditionList();

	/// <summary>
	/// The type of card to draw.
	/// </summary>
	protected abstract CardType CardType { get; }

	/// <summary>
	/// Whether a draw that finds nothing in the source may build a card from the fallback sets:
	/// only when the source allows it.
	/// </summary>
	protected virtual bool IncludeFallback
	{
		get { return agentObject.AllowFallback; }
	}

	public override IEnumerable<string> IconNames
	{
		get { yield return "task_card"; }
	}

	protected override string info
	{
		get { return "Get " + m_count + " from " + agentInfo + " into " + m_target; }
	}

	public virtual IEnumerable<Task> Tasks
	{
		get { yield return m_conditions; }
	}

	/// <summary>
	/// Called once before the draws, with the list of cards drawn so far.
	/// </summary>
	protected virtual void Init(List<Card> a_usedCards)
	{
	}

	/// <summary>
	/// Called before each draw; false ends the drawing.
	/// </summary>
	protected virtual bool PrepareDraw()
	{
		return true;
	}

	protected virtual bool CheckConditions(Card a_card, List<Card> a_usedCards)
	{
		if (a_usedCards.ContainsRef(a_card))
		{
			return false;
		}
		return m_conditions.conditions.Count == 0 || m_conditions.CheckCondition(Agent.Make(a_card), blackboard, nestedBlackboards);
	}

	/// <summary>
	/// A card made when the source and the fallback sets give none; none here.
	/// </summary>
	protected virtual Card GetBackupCard()
	{
		return null;
	}

	protected override void OnExecute()
	{
		List<Card> usedCards = new List<Card>();
		Init(usedCards);

		List<CardLink> drawn = new List<CardLink>();
		for (int i = 0; i < m_count.value; i++)
		{
			if (!PrepareDraw())
			{
				break;
			}

			Card card = GetCardSource.GetCard(agentObject, CardType, c => CheckConditions(c, usedCards), IncludeFallback);
			if (card == null)
			{
				card = GetBackupCard();
			}
			if (card == null)
			{
				break;
			}

			usedCards.Add(card);
			drawn.Add(new CardLink(card));
		}

		m_target.value = drawn;
		EndAction(true);
	}

	public override string Validate()
	{
		string problems = base.Validate();
		if (m_target.isNone)
		{
			problems += "No target list for the cards drawn.\n";
		}
		return problems;
	}
}
