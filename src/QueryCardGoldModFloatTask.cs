/*
 * Fortune query for the Gold stat with a float result. QueryTask points a SetGoldFloatTask or
 * SetGoldTask at the Query object rather than the player, letting the base class total the
 * changes. Tasks of any other type leave the query untouched and add 0.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Card/Fortune Query")]
[Name("Gold (Float)")]
public class QueryCardGoldModFloatTask : QueryCardStatModFloatTask
{
    [SerializeField] [HideInInspector] public BBParameter<float> m_diff = new BBParameter<float>();

    protected override BBParameter<float> Diff
    {
        get { return m_diff; }
        set { m_diff = value; }
    }

    protected override IStat<float> PlayerStat
    {
        get { return Player.Instance.Gold; }
    }

    protected override string PlayerStatName
    {
        get { return "Gold"; }
    }

    protected override void QueryTask(Task a_task, Query a_query)
    {
        if (a_task is SetGoldFloatTask) { ((SetGoldFloatTask) a_task).ExecuteOn(a_query, null); }
        else if (a_task is SetGoldTask) { ((SetGoldTask) a_task).ExecuteOn(a_query, null); }
    }
}
