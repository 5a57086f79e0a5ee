/*
 * Unwraps a CardAgent to the object returned by its Get() and runs a nested card condition against
 * it, passing outright when no nested condition is assigned. The editor assigns that nested
 * condition through ITaskAssignable. The info text appends a newline-joined summary built from
 * card-condition summaries, descending recursively into condition lists.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using UnityEngine;

[Name("Card Agent")]
[Category("Modifiers")]
public class ConditionTaskCardAgent : ConditionTask<CardAgent>, ITaskAssignable<ConditionTask>
{
    #region Parameters

    [SerializeField, HideInInspector]
    public ConditionTaskCard m_condition;

    #endregion

    protected override string info
    {
        get
        {
            string text = "CardAgent's Card";
            if (m_condition != null)
            {
                text += "\n<i>" + GetConditionInfo(m_condition) + "</i>";
            }

            return text;
        }
    }

    protected override bool OnCheck()
    {
        // No nested condition means no restriction, so the check passes.
        if (m_condition == null)
        {
            return true;
        }

        // The nested condition runs with the unwrapped object as its agent but shares this task's
        // blackboard and nested blackboards.
        return m_condition.CheckCondition(Agent.Make(agentObject.Get()), blackboard, nestedBlackboards);
    }

    
    private string GetConditionInfo(ConditionTask a_condition)
    {
        string text = string.Empty;
        if (a_condition != null)
        {
            var conditionList = a_condition as ConditionList;
            if (conditionList != null)
            {
                foreach (var condition in conditionList.conditions)
                {
                    if (string.IsNullOrEmpty(text))
                    {
                        text = GetConditionInfo(condition);
                    }
                    else
                    {
                        text += "\n" + GetConditionInfo(condition);
                    }
                }
            }

            var cardCondition = a_condition as ConditionTaskCard;
            if(cardCondition != null)
            {
                string summaryInfo = cardCondition.summaryInfo;

                if (!string.IsNullOrEmpty(summaryInfo))
                {
                    if (string.IsNullOrEmpty(text))
                    {
                        text = summaryInfo;
                    }
                    else
                    {
                        text += "\n" + summaryInfo;
                    }
                }
            }
        }

        // Removes the blank lines that empty child summaries leave between entries.
        return text.Replace("\n\n", "\n");
    }

    #region NodeCanvas.Task ITaskAssignable Implementation

    public Task task
    {
        get { return m_condition; }
        // The setter casts to ConditionTaskCard, so assigning any other task type throws.
        set { m_condition = (ConditionTaskCard)value; }
    }

    public IEnumerable<Task> Tasks
    {
        get
        {
            yield return m_condition;
        }
    }
    #endregion
}
