/*
 * Two conditions on a stat modification's source. One runs a nested condition with the source
 * component as its agent. The other passes when the source is a player score source of the chosen
 * score category.
 */
using System.Collections.Generic;
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

[Category("PlayerStatModification")]
[Name("Source")]
public class ConditionTaskPlayerStatModSource : ConditionTask<StatModification>, ITaskHolder
{
    [SerializeField, HideInInspector]
    public ConditionTask m_condition;

    /// <summary>
    /// Fails when no nested condition is set, or when the source is null or not a Component;
    /// otherwise the nested result decides.
    /// </summary>
    protected override bool OnCheck()
	{
        if (m_condition == null)
        {
            return false;
        }

        Component source = agentObject.Source as Component;
        if (source == null)
        {
            return false;
        }

        return m_condition.CheckCondition(Agent.Make(source), blackboard, nestedBlackboards);
    }

    /// <summary>
    /// Null entries from the base task list are skipped.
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

[Category("PlayerStatModification")]
[Name("Source - Score Category")]
public class ConditionTaskPlayerStatModSourceScoreCategory : ConditionTask<StatModification>
{
    [SerializeField, HideInInspector]
    public BBParameter<ScoreCategoryEnum> m_scoreCategory = new BBParameter<ScoreCategoryEnum>();

    protected override string info
    {
        get
        {
            string msg = base.info;
            msg += "\n " + m_scoreCategory;
            return msg;
        }
    }

    protected override bool OnCheck()
    {
        IStatModSource source = agentObject.Source;
        // A null source also fails here, because the is test is false for null.
        if (!(source is Player.ScoreSource))
        {
            return false;
        }

        Player.ScoreSource scoreSource = source as Player.ScoreSource;
        return scoreSource.Category == m_scoreCategory.value;
    }
}
