/*
 * Fortune query for max health that reads the stat as a modifiable int. QueryTask handles a
 * SetMaxHealthIntTask or a SetMaxHealthTask, trying the int task first. It uses the inherited
 * Modifiable setting to call the ExecuteOn variant for the base, offset or multiplier part, with
 * the query as the target instead of the player. Tasks of any other type are skipped.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Card/Fortune Query")]
[Name("Max Health (Int)")]
public class QueryCardMaxHealthModIntTask : QueryCardStatModModifiableIntTask
{
    [SerializeField]
    [HideInInspector]
    public BBParameter<int> m_diff = new BBParameter<int>();

    protected override BBParameter<int> Diff
    {
        get { return m_diff; }
        set { m_diff = value; }
    }

    protected override IModifiableIntStat PlayerStat
    {
        get { return Player.Instance.MaxHealth; }
    }

    protected override string PlayerStatName
    {
        get { return "Max Health"; }
    }

    protected override void QueryTask(Task a_task, Query a_query)
    {
        if (a_task is SetMaxHealthIntTask)
        {
            SetMaxHealthIntTask task = a_task as SetMaxHealthIntTask;
            // Modifiable selects the part of the stat to write; both task branches share this
            // mapping so the int and float tasks give matching results.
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
                    // A Modifiable value beyond Base, Offset and Multiplier throws
                    // ArgumentOutOfRangeException, ending the whole query.
                    throw new System.ArgumentOutOfRangeException();
            }
        }
        else if (a_task is SetMaxHealthTask)
        {
            SetMaxHealthTask task = a_task as SetMaxHealthTask;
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
