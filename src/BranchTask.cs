/*
 * Acts as an if/else inside one action node: it checks a nested condition and then runs one of two
 * nested actions. The chosen action's success flag becomes this task's result through its
 * completion callback. A missing condition, or a missing action for the chosen branch, ends the
 * action straight away with default success. The task also exposes its children to callers:
 * Keywords gathers keywords from the condition and both actions, looking one level into condition
 * or action lists, and Tasks yields the children that are set.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using UnityEngine;

[Name("Branch")]
public class BranchTask : ActionTask, IKeywordOwner, ITaskHolder
{
	[SerializeField]
	[HideInInspector]
	public ConditionTask	m_condition;

	[SerializeField]
	[HideInInspector]
	public ActionTask		m_trueAction;

	[SerializeField]
	[HideInInspector]
	public ActionTask		m_falseAction;
	
	public ConditionTask	Condition
	{
		get { return m_condition; }
	}

	public ActionTask		TrueAction
	{
		get { return m_trueAction; }
	}

	public ActionTask		FalseAction
	{
		get { return m_falseAction; }
	}

	protected override string info
	{
		get
		{
			// Unset parts show placeholders, so an empty branch reads "<no condition> ? <do
			// nothing> : <do nothing>".
			string conditionStr = "<no condition>";
			if (m_condition != null)
				conditionStr = m_condition.summaryInfo;

			string trueAction = "<do nothing>";
			if (m_trueAction != null)
				trueAction = m_trueAction.summaryInfo;

			string falseAction = "<do nothing>";
			if (m_falseAction != null)
				falseAction = m_falseAction.summaryInfo;
			
			return string.Format("{0} ? {1} : {2}", conditionStr, trueAction, falseAction);
		}
	}

	protected override void OnExecute()
	{
		if (m_condition != null)
		{
			// The condition is checked with this task's own agent and blackboards, so child tasks
			// see the same context as the branch.
			if (m_condition.CheckCondition(agent, blackboard, nestedBlackboards))
			{
				if (m_trueAction != null)
				{
					// The lambda forwards the child's success flag, so this task finishes only
					// when the chosen child finishes, and it reports the same result.
					m_trueAction.ExecuteAction(agent, blackboard, nestedBlackboards, 
						(bool s) => EndAction(s));
				}
				else
				{
					EndAction();
				}
			}
			else
			{
				if (m_falseAction != null)
				{
					m_falseAction.ExecuteAction(agent, blackboard, nestedBlackboards, 
						(bool s) => EndAction(s));
				}
				else
				{
					EndAction();
				}
			}
		}
		else
		{
			// Without a condition, neither action runs.
			EndAction();
		}
	}

	/// <summary>
	/// Keywords are not de-duplicated, so a keyword owned by two children is yielded twice.
	/// </summary>
	public IEnumerable<Keyword> Keywords
	{
		get
		{
			if (m_condition != null)
			{
				// BEWARE OF HIGHER ORDER CONDITIONS
				ConditionList conditionList = m_condition as ConditionList;
				// Only one level of list is flattened: an entry that is itself a list contributes
				// keywords only if it implements IKeywordOwner.
				if (conditionList != null)
				{
					foreach (ConditionTask task in conditionList.conditions)
					{
						IKeywordOwner keywordOwner = task as IKeywordOwner;
						if (keywordOwner != null)
						{
							foreach (Keyword keyword in keywordOwner.Keywords)
							{
								yield return keyword;
							}
						}
					}
				}
				else
				{
					IKeywordOwner keywordOwner = m_condition as IKeywordOwner;
					if (keywordOwner != null)
					{
						foreach (Keyword keyword in keywordOwner.Keywords)
						{
							yield return keyword;
						}
					}
				}
			}

			if (m_trueAction != null)
			{
				// BEWARE OF HIGHER ORDER CONDITIONS
				ActionList actionList = m_trueAction as ActionList;
				if (actionList != null)
				{
					foreach (ActionTask task in actionList.actions)
					{
						IKeywordOwner keywordOwner = task as IKeywordOwner;
						if (keywordOwner != null)
						{
							foreach (Keyword keyword in keywordOwner.Keywords)
							{
								yield return keyword;
							}
						}
					}
				}
				else
				{
					IKeywordOwner keywordOwner = m_trueAction as IKeywordOwner;
					if (keywordOwner != null)
					{
						foreach (Keyword keyword in keywordOwner.Keywords)
						{
							yield return keyword;
						}
					}
				}
			}

			if (m_falseAction != null)
			{
				// BEWARE OF HIGHER ORDER CONDITIONS
				ActionList actionList = m_falseAction as ActionList;
				if (actionList != null)
				{
					foreach (ActionTask task in actionList.actions)
					{
						IKeywordOwner keywordOwner = task as IKeywordOwner;
						if (keywordOwner != null)
						{
							foreach (Keyword keyword in keywordOwner.Keywords)
							{
								yield return keyword;
							}
						}
					}
				}
				else
				{
					IKeywordOwner keywordOwner = m_falseAction as IKeywordOwner;
					if (keywordOwner != null)
					{
						foreach (Keyword keyword in keywordOwner.Keywords)
						{
							yield return keyword;
						}
					}
				}
			}
		}
	}

	public IEnumerable<NodeCanvas.Framework.Task> Tasks
	{
		get
		{
			// The order is condition, true action, false action; unset slots are skipped, so the
			// sequence may be empty.
			if (m_condition != null)
			{
				yield return m_condition;
			}

			if (m_trueAction != null)
			{
				yield return m_trueAction;
			}

			if (m_falseAction != null)
			{
				yield return m_falseAction;
			}
		}
	}
}
