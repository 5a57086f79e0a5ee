/*
 * Condition on a map layout slot that takes the card on top of the slot and checks an optional
 * nested condition against it, passing along the same blackboards. The nested condition can be
 * assigned through the task property. Its editor summary is built by recursively flattening
 * condition lists and collecting the summary text of each card condition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

[Name("Top Card")]
[Category("MapLayoutSlot")]
public class ConditionTaskMapLayoutSlotTopCard : ConditionTaskMapLayoutSlot, ITaskAssignable<ConditionTask>, ITaskHolder
{
    [SerializeField, HideInInspector]
    public ConditionTask m_condition;

    protected override string info
    {
		get
		{
            string msg = "MapLayoutSlot's Top Card";
            if (m_condition != null)
            {
                msg += "\n<i>" + GetConditionInfo(m_condition) + "</i>";
            }
            return msg;
        }
	}

    /// <summary>
    /// Fails when there is no slot or no top card; with no nested condition set, any top card is
    /// enough.
    /// </summary>
    protected override bool OnCheck()
    {
        MapLayoutSlot slot = agentObject;
        if (slot == null)
        {
            return false;
        }

        Card card = slot.TopCard;
        if (card == null)
        {
            return false;
        }

        // Check the conditions.
        if (m_condition != null && !m_condition.CheckCondition(Agent.Make(card), blackboard, nestedBlackboards))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns an empty string for null and for conditions that are neither lists nor card
    /// conditions; entries are joined with newlines.
    /// </summary>
    private string GetConditionInfo(ConditionTask a_condition)
    {
        string info = string.Empty;
        if (a_condition != null)
        {
            ConditionList conditionListExp = a_condition as ConditionList;
            if (conditionListExp != null)
            {
                // Each child's text goes on its own line; blank lines left by empty entries are
                // reduced by the final replace of double newlines.
                foreach (ConditionTask condition in conditionListExp.conditions)
                {
                    if (string.IsNullOrEmpty(info))
                    {
                        info = GetConditionInfo(condition);
                    }
                    else
                    {
                        info += "\n" + GetConditionInfo(condition);
                    }
                }
            }

            {
                ConditionTaskCard cardConditionExp = a_condition as ConditionTaskCard;
                if (cardConditionExp != null)
                {
                    // The card condition's summaryInfo is used and is skipped when empty.
                    string cardConditionInfo = cardConditionExp.summaryInfo;
                    if (!string.IsNullOrEmpty(cardConditionInfo))
                    {
                        if (string.IsNullOrEmpty(info))
                        {
                            info = cardConditionInfo;
                        }
                        else
                        {
                            info += "\n" + cardConditionInfo;
                        }
                    }
                }
            }
        }
        return info.Replace("\n\n", "\n");
    }

    public Task task
    {
        get { return m_condition; }
        // The setter casts, so assigning a Task that is not a ConditionTask throws
        // InvalidCastException.
        set { m_condition = (ConditionTask)value; }
    }

    /// <summary>
    /// Filters null entries out of the base class's task list.
    /// </summary>
    public IEnumerable<Task> Tasks
    {
        get
        {
            foreach (Task task in base.Tasks)
            {
                if (task != null)
                {
                    yield return task;
                }
            }
        }
    }
}
