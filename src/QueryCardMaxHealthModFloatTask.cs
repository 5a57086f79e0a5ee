/*
 * Fortune query for max health that reads the stat as a modifiable float. QueryTask accepts either
 * a SetMaxHealthTask or a SetMaxHealthIntTask. It uses the inherited Modifiable setting to call
 * the ExecuteOn variant for the base, offset or multiplier part, with the query as the target
 * instead of the player. Any other task type is skipped and adds nothing to the total.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Card/Fortune Query")]
[Name("Max Health (Float)")]
public class QueryCardMaxHealthModFloatTask : QueryCardStatModModifiableFloatTask
{
    [SerializeField]
    [HideInInspector]
    public BBParameter<float> m_diff = new BBParameter<float>();

    protected override BBParameter<float> Diff
    {
        get { return m_diff; }
        set { m_diff = value; }
    }

    protected override IModifiableFloatStat PlayerStat
    {
        get { return Player.Instance.MaxHealth; }
    }

    protected override string PlayerStatName
    {
        get { return "Max Health"; }
    }

    protected override void QueryTask(Task a_task, Query a_query)
    {
        if (a_task is SetMaxHealthTask)
        {
            SetMaxHealthTask task = a_task as SetMaxHealthTask;
            // Modifiable picks which part of the stat the task is aimed at; the same switch
            // appears for both task types so either one is queried the same way.
            switch (Modifiable)
            {
                case ModifiableType.Base:
                    task.ExecuteOnBase(a_query, null);
                    break;
                case ModifiableType.Offset:
                    task.ExecuteOnOffset(a_query, null);
                    break;
                case ModifiableType.Multiplier:
                    task.ExecuteOnMultiplier(a_query, null);
                    break;
                default:
                    // A Modifiable value outside the three handled cases throws
                    // ArgumentOutOfRangeException here, which aborts the whole query and not only
                    // this task.
                    throw new System.ArgumentOutOfRangeException();
            }
        }
        else if (a_task is SetMaxHealthIntTask)
        {
            SetMaxHealthIntTask task = a_task as SetMaxHealthIntTask;
            switch (Modifiable)
            {
                case ModifiableType.Base:
                    task.ExecuteOnBase(a_query, null);
                    break;
                case ModifiableType.Offset:
                    task.ExecuteOnOffset(a_query, null);
                    break;
                case ModifiableType.Multiplier:
                    task.ExecuteOnMultiplier(a_query, null);
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}
